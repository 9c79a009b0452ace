/*
 * Backs the employee W4 screen. On load it reads every employee whose type is not 'z' into
 * PrFileTable. When an employee is selected, it loads that employee's deductions and keeps the one
 * coded W. Each view or change command queries the selected employee's active deductions of one
 * kind (CalcType 4 for local, CalcType 1 for federal, W2StateLocalTax 1 for state) into the shared
 * _prDeductionTable and requires exactly one row. It then either opens a W4TemplateWindow with
 * that row's PrDedsId, or loads a W4TemplateViewModel with the id and calls its matching view
 * method with false.
 */
#region

using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CogUiFramework.CogUiBase.WpfMessageBox;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.Tables;
using WelraBex.Common;
using WelraBex.Modules.Payroll;
using WahooORM;
using static CogUiFramework.Services.GaltezaWindowService;

#endregion

namespace WelraBex.Modules.HumanResources
{
    public partial class EmployeeW4ViewModel : GaltezaBaseViewModel
    {
        /// <summary>
        /// Every command returns at once while this is null, and the window's selection handler
        /// checks it before calling UpdateTaxForms.
        /// </summary>
        [ObservableProperty]
        private PrFile? _selectedEmp;

        /// <summary>
        /// Filled once in OnLoadedAsync.
        /// </summary>
        public WahooTable<PrFile> PrFileTable { get; } = new();
        /// <summary>
        /// All six view and change commands read their query result into this one table and then
        /// use only Rows[0].
        /// </summary>
        private readonly WahooTable<PrDeds> _prDeductionTable = new();

        [ObservableProperty]
        private string? _headerText;

        /// <summary>
        /// Holds the selected employee's deduction coded W, or null when there is none;
        /// UpdateTaxForms clears it before each lookup.
        /// </summary>
        [ObservableProperty]
        private PrDeds? _w4Ded;

        /// <summary>
        /// Only the logging constructor assigns this, so the parameterless constructor leaves it
        /// null and every use goes through ?.
        /// </summary>
        private readonly ILogger<EmployeeW4ViewModel> _logger;

        /// <summary>
        /// Runs the parameterless constructor first, then stores the logger.
        /// </summary>
        public EmployeeW4ViewModel(ILogger<EmployeeW4ViewModel> logger) : this()
        {
            _logger = logger;
        }

        public EmployeeW4ViewModel()
        {

        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal, e.g. ab'c
        /// becomes ab''c; a null value stays null, and string concatenation turns it into nothing.
        /// </summary>
        private static string? EscapeSql(object? value) => value?.ToString()?.Replace("'", "''");

        /// <summary>
        /// Gives SelectedEmp a new deduction table on this view model's connection, loads it, and
        /// then picks the first row whose DedCode is W.
        /// </summary>
        public async Task UpdateTaxForms()
        {
            if (SelectedEmp is null) return;

            W4Ded = null;

            HeaderText = $"W4 for {SelectedEmp.FullName}";
            // A new table object is built on every call rather than reusing the previous
            // employee's.
            SelectedEmp.PrDedsList = new WahooTable<PrDeds>(WahooConnection)
            {
                UserId = StaticData.GaltezaUserId
            };
            // WhenAll over a single task waits just as awaiting LoadPrDedsAsync directly would,
            // and any exception it throws surfaces here.
            var dueTaskList = new Task[] { 
                LoadPrDedsAsync(SelectedEmp) };
            await Task.WhenAll(dueTaskList);

            // The CurrentCulture comparison is case-sensitive, so a lowercase w does not match.
            var w4Ded = SelectedEmp.PrDedsList?.Rows.FirstOrDefault(fd => string.Equals(fd.DedCode, "W", StringComparison.CurrentCulture));
            // When no W row exists, W4Ded keeps the null set at the start.
            if (w4Ded is not null)
                W4Ded = w4Ded;
        }

        [RelayCommand]
        private async Task ChangeLocalW4InfoAsync()
        {
            if (SelectedEmp is null) return;

            // Selects active (Status 'A') deductions for this employee whose deduction type has
            // CalcType 4; the employee number is escaped before it goes between quotes.
            var sqlCmd = "SELECT [PrDedsId],[EmpNbr],[PrDeds].[DedCode],[Status],[PrDeds].[Param1],[PrDeds].[Param2],[PrDeds].[Param3],[PrDeds].[Param4],[PrDeds].[Param5]" +
                         " FROM [PrDeds] join DedTypes on PrDeds.DedCode = DedTypes.DedCode where empnbr= '" + EscapeSql(SelectedEmp.EmpNbr) + "' and DedTypes.CalcType=4 and Status = 'A'";

            // Row change notifications are off while results are read and turned back on once the
            // read completes.
            _prDeductionTable.Rows.SuppressChangeNotifications = true;
            await _prDeductionTable.PrepareWahooQueryAndReadResults(sqlCmd);
            _prDeductionTable.Rows.SuppressChangeNotifications = false;

            // Zero rows and more than one row both stop with a message, so only a single match
            // goes on.
            if (_prDeductionTable.Rows.Count == 0)
            {
                WpfMessageBox.Show(WpfWindow, "Cannot find any local deduction code for employee.", "Item Not Found", image: MessageBoxImage.Error);
                return;
            }
            if (_prDeductionTable.Rows.Count > 1)
            {
                WpfMessageBox.Show(WpfWindow, "Seems there are too many local deduction codes for this employee.", "Too many items", image: MessageBoxImage.Error);
                return;
            }

            // Opens the template window, passing the matched row's PrDedsId.
            CogShowWindow<W4TemplateWindow>(WpfWindow, _prDeductionTable.Rows[0].PrDedsId);
        }

        [RelayCommand]
        private async Task ViewLocalW4InfoAsync()
        {
            if (SelectedEmp is null) return;

            var sqlCmd = "SELECT [PrDedsId],[EmpNbr],[PrDeds].[DedCode],[Status],[PrDeds].[Param1],[PrDeds].[Param2],[PrDeds].[Param3],[PrDeds].[Param4],[PrDeds].[Param5]" +
                        " FROM [PrDeds] join DedTypes on PrDeds.DedCode = DedTypes.DedCode where empnbr= '" + EscapeSql(SelectedEmp.EmpNbr) + "' and DedTypes.CalcType=4 and Status = 'A'";
            
            _prDeductionTable.Rows.SuppressChangeNotifications = true;
            await _prDeductionTable.PrepareWahooQueryAndReadResults(sqlCmd);
            _prDeductionTable.Rows.SuppressChangeNotifications = false;

            if (_prDeductionTable.Rows.Count == 0)
            {
                WpfMessageBox.Show(WpfWindow, "Cannot find any local deduction codes for employee.", "Item Not Found", image: MessageBoxImage.Error);
                return;
            }
            if (_prDeductionTable.Rows.Count > 1)
            {
                WpfMessageBox.Show(WpfWindow, "Seems there are too many local deduction codes for this employee.", "Too many items", image: MessageBoxImage.Error);
                return;
            }

            // Loads the template view model with the matched row's id and then shows the local W4
            // view through it.
            var w4Template = new W4TemplateViewModel();
            await w4Template.OnLoadedAsync(_prDeductionTable.Rows[0].PrDedsId);
            await w4Template.ViewLocalW4InfoAsync(false);
        }

        [RelayCommand]
        private async Task ChangeFederalW4InfoAsync()
        {
            if (SelectedEmp is null) return;
            // This is the only command that catches errors: a failing query or template load hides
            // the busy indicator, logs the error when a logger exists, and shows a message.
            try
            {
              
            var sqlCmd = "SELECT [PrDedsId],[EmpNbr],[PrDeds].[DedCode],[Status],[PrDeds].[Param1],[PrDeds].[Param2],[PrDeds].[Param3],[PrDeds].[Param4],[PrDeds].[Param5]" +
                     " FROM [PrDeds] join DedTypes on PrDeds.DedCode = DedTypes.DedCode where empnbr= '" + EscapeSql(SelectedEmp.EmpNbr) + "' and DedTypes.CalcType= 1 and Status = 'A'";

                _prDeductionTable.Rows.SuppressChangeNotifications = true;
                await _prDeductionTable.PrepareWahooQueryAndReadResults(sqlCmd);
                _prDeductionTable.Rows.SuppressChangeNotifications = false;

                if (_prDeductionTable.Rows.Count == 0)
                {
                    WpfMessageBox.Show(WpfWindow, "Cannot find any federal deduction code for employee.", "Item Not Found",
                        image: MessageBoxImage.Error);
                    return;
                }

                if (_prDeductionTable.Rows.Count > 1)
                {
                    WpfMessageBox.Show(WpfWindow, "Seems there are too many federal deduction codes for this employee.",
                        "Too many items", image: MessageBoxImage.Error);
                    return;
                }

                // The template gets this view model's connection before it loads the deduction
                // row.
                var w4Template = new W4TemplateViewModel { WahooConnection = WahooConnection };

                await w4Template.OnLoadedAsync(_prDeductionTable.Rows[0].PrDedsId);
                await w4Template.ViewFederalW4InfoAsync(false);
            }
            catch (Exception e)
            {
                HideBusy();
                _logger?.LogError(e, "There was an issue loading the federal W4.");
                WpfMessageBox.Show(WpfWindow, "There was an issue loading the federal W4.", "Load error.", image: MessageBoxImage.Error,exception: e);
            }
        }

        [RelayCommand]
        public async Task ViewStateW4InfoAsync()
        {
            if (SelectedEmp is null) return;

            // The state lookup filters on DedTypes.W2StateLocalTax=1 instead of a CalcType value.
            var sqlCmd = "SELECT [PrDedsId],[EmpNbr],[PrDeds].[DedCode],[Status],[PrDeds].[Param1],[PrDeds].[Param2],[PrDeds].[Param3],[PrDeds].[Param4],[PrDeds].[Param5]" +
                         " FROM [PrDeds] join DedTypes on PrDeds.DedCode = DedTypes.DedCode where empnbr= '" + EscapeSql(SelectedEmp.EmpNbr) + "' and DedTypes.W2StateLocalTax=1 and Status = 'A'";

            _prDeductionTable.Rows.SuppressChangeNotifications = true;
            await _prDeductionTable.PrepareWahooQueryAndReadResults(sqlCmd);
            _prDeductionTable.Rows.SuppressChangeNotifications = false;

            if (_prDeductionTable.Rows.Count == 0)
            {
                WpfMessageBox.Show(WpfWindow, "Cannot find any federal deduction code for employee.", "Item Not Found", image: MessageBoxImage.Error);
                return;
            }
            if (_prDeductionTable.Rows.Count > 1)
            {
                WpfMessageBox.Show(WpfWindow, "Seems there are too many federal deduction codes for this employee.", "Too many items", image: MessageBoxImage.Error);
                return;
            }

            // Like the federal view, the template shares this connection before loading the row's
            // id.
            var w4Template = new W4TemplateViewModel { WahooConnection = WahooConnection };
            
            await w4Template.OnLoadedAsync(_prDeductionTable.Rows[0].PrDedsId);
            await w4Template.ViewStateW4InfoAsync(false);
        }

        [RelayCommand]
        public async Task ViewFederalW4InfoAsync()
        {
            // Uses the same CalcType 1 query as ChangeFederalW4InfoAsync, but without a try/catch
            // around it.
            if (SelectedEmp is null) return;

            var sqlCmd = "SELECT [PrDedsId],[EmpNbr],[PrDeds].[DedCode],[Status],[PrDeds].[Param1],[PrDeds].[Param2],[PrDeds].[Param3],[PrDeds].[Param4],[PrDeds].[Param5]" +
                         " FROM [PrDeds] join DedTypes on PrDeds.DedCode = DedTypes.DedCode where empnbr= '" + EscapeSql(SelectedEmp.EmpNbr) + "' and DedTypes.CalcType= 1 and Status = 'A'";

            _prDeductionTable.Rows.SuppressChangeNotifications = true;
            await _prDeductionTable.PrepareWahooQueryAndReadResults(sqlCmd);
            _prDeductionTable.Rows.SuppressChangeNotifications = false;

            if (_prDeductionTable.Rows.Count == 0)
            {
                WpfMessageBox.Show(WpfWindow, "Cannot find any federal deduction code for employee.", "Item Not Found", image: MessageBoxImage.Error);
                return;
            }
            if (_prDeductionTable.Rows.Count > 1)
            {
                WpfMessageBox.Show(WpfWindow, "Seems there are too many federal deduction codes for this employee.", "Too many items", image: MessageBoxImage.Error);
                return;
            }

            // The connection is assigned as a separate statement here, with the same effect as the
            // initializer used elsewhere.
            var w4Template = new W4TemplateViewModel();
            w4Template.WahooConnection = WahooConnection;
            await w4Template.OnLoadedAsync(_prDeductionTable.Rows[0].PrDedsId);
            await w4Template.ViewFederalW4InfoAsync(false);
        }

        [RelayCommand]
        public async Task ChangeStateW4InfoAsync()
        {
            // Uses the same state query and one-row check as ViewStateW4InfoAsync, but opens the
            // window instead.
            if (SelectedEmp is null) return;

            var sqlCmd = "SELECT [PrDedsId],[EmpNbr],[PrDeds].[DedCode],[Status],[PrDeds].[Param1],[PrDeds].[Param2],[PrDeds].[Param3],[PrDeds].[Param4],[PrDeds].[Param5]" +
                         " FROM [PrDeds] join DedTypes on PrDeds.DedCode = DedTypes.DedCode where empnbr= '" + EscapeSql(SelectedEmp.EmpNbr) + "' and DedTypes.W2StateLocalTax=1 and Status = 'A'";

            _prDeductionTable.Rows.SuppressChangeNotifications = true;
            await _prDeductionTable.PrepareWahooQueryAndReadResults(sqlCmd);
            _prDeductionTable.Rows.SuppressChangeNotifications = false;

            if (_prDeductionTable.Rows.Count == 0)
            {
                WpfMessageBox.Show(WpfWindow, "Cannot find any federal deduction code for employee.", "Item Not Found", image: MessageBoxImage.Error);
                return;
            }
            if (_prDeductionTable.Rows.Count > 1)
            {
                WpfMessageBox.Show(WpfWindow, "Seems there are too many federal deduction codes for this employee.", "Too many items", image: MessageBoxImage.Error);
                return;
            }

            // Opens the template window with the single state deduction's PrDedsId, as
            // ChangeLocalW4InfoAsync does for local.
            CogShowWindow<W4TemplateWindow>(WpfWindow,_prDeductionTable.Rows[0].PrDedsId);
        }

        /// <summary>
        /// Runs the base load and the security rights refresh first, then configures both tables,
        /// and only after that queries employees into PrFileTable.
        /// </summary>
        public override async Task OnLoadedAsync(object passed)
        {
            try
            {
                await base.OnLoadedAsync(passed);
                RefreshUserSecurityRights(MenuId.EmployeeW4List);

                // The deduction table is configured here and then reused by every command.
                WahooTableConfiguration(_prDeductionTable);
                WahooTableConfiguration(PrFileTable);

                PrFileTable.Rows.SuppressChangeNotifications = true;
                // Leaves out employees whose type is 'z'.
                await PrFileTable.PrepareWahooQueryAndReadResults("select * from PrFile where type <>'z'");
                PrFileTable.Rows.SuppressChangeNotifications = false;
            }
            catch (Exception e)
            {
                // Any failure in the steps above hides the busy indicator, logs the error, and
                // shows a message before returning.
                HideBusy();
                _logger?.LogError(e, "Unable to load Employee W4.");
                WpfMessageBox.Show(WpfWindow, "Unable to load Employee W4.", "Load Error.", image: MessageBoxImage.Error,exception: e);
                return;
            }
        }
    }
}
