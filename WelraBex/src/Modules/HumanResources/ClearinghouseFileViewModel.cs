/*
 * Lists active, non-retired employees who have a license number and type, then exports the rows
 * the user selects to an Excel file. OnLoadedAsync queries PrFile, and FillDataGrid turns each row
 * into a ClearinghouseRecord in ClearinghouseRecordList. The window's grid shows that list and
 * fills SelectedRecords. CreateClearinghouseFile writes only SelectedRecords to the file the user
 * chooses. Both entry points show a busy indicator and clear it on success, cancel or error.
 */
using CogUiFramework.CogUiBase.CogWindow;
using WpfMessageBox = CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using Galteza.Data.Common;
using Galteza.Data.Tables;
using WelraBex.Common;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using WahooORM;

namespace WelraBex.Modules.HumanResources
{
    public partial class ClearinghouseFileViewModel : GaltezaBaseViewModel
    {
        /// <summary>
        /// Null when the parameterless constructor is used, hence the null-conditional calls on
        /// every log line.
        /// </summary>
        private readonly ILogger<ClearinghouseFileViewModel> _logger;

        /// <summary>
        /// Chains to the parameterless constructor first, then stores the logger.
        /// </summary>
        public ClearinghouseFileViewModel(ILogger<ClearinghouseFileViewModel> logger) : this()
        {
            _logger = logger;
        }
        public SynchronizedObservableCollection<ClearinghouseRecord> ClearinghouseRecordList { get; } = [];
        /// <summary>
        /// Typed as object because the grid fills it. Only these rows are exported, not the whole
        /// list.
        /// </summary>
        public ObservableCollection<object> SelectedRecords { get; } = [];
        public ClearinghouseFileViewModel()
        {
        }
        /// <summary>
        /// The generated CreateClearinghouseFileCommand is what the view binds to.
        /// </summary>
        [RelayCommand]
        private void CreateClearinghouseFile()
        {
            try
            {
                ShowBusy("Exporting file");

                SaveFileDialog dlg = new()
                {
                    Filter = "Excel file (*.xlsx)|*.xlsx",
                    DefaultExt = ".xlsx",
                    ClientGuid = FileDialogGuids.ClearinghouseFile
                };

                // ShowDialog returns bool?, and cancelling leaves it false. In that case nothing
                // is written, but the busy indicator is still hidden below.
                if (dlg.ShowDialog() == true)
                {
                    ExcelExport.WriteClearinghouseExcelFile(SelectedRecords, ExcelFileType.Xlsx, dlg.FileName);
                    WpfMessageBox.WpfMessageBox.Show(WpfWindow, "File exported successfully.", "Export Successful");
                }
                HideBusy();
            }
            catch (Exception ex)
            {
                HideBusy(true);
                _logger?.LogError(ex, "There was an issue exporting the Clearinghouse file.");
                WpfMessageBox.WpfMessageBox.Show(WpfWindow,
                    "There was an issue exporting the Clearinghouse file. Please try again.",
                    "Export Error", MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
            }

        }

        /// <summary>
        /// Rebuilds the whole list each time instead of merging, so earlier rows and any grid
        /// filters are discarded.
        /// </summary>
        private void FillDataGrid(SynchronizedObservableCollection<PrFile> prFileRows)
        {
            // Notifications are suppressed while the list is cleared and refilled, so the grid is
            // not updated once per row.
            ClearinghouseRecordList.SuppressChangeNotifications = true;
            ClearinghouseRecordList.Clear();

            ClearinghouseRecordList.AddRange(prFileRows.Select(row => new ClearinghouseRecord
            {
                LastName = row.LastName,
                FirstName = row.FirstName,
                DOB = DateOnly.FromDateTime(row.DateOfBirth ?? DateTime.MinValue),
                CDL = row.LicNbr,
                Country = "US",
                State = row.State?.ToUpper(),
                QueryType = 1,
                LicenseType = row.LicType,
            }));

            // Filters are cleared only when the view model is hosted by a ClearinghouseFileWindow;
            // other hosts skip this step.
            if (WpfWindow is ClearinghouseFileWindow w)
                w.EmployeesDataGrid.ClearFilters();

            ClearinghouseRecordList.SuppressChangeNotifications = false;
        }

        public override async Task OnLoadedAsync(object passed)
        {
            try
            {
                ShowBusy("Loading employees");

                await base.OnLoadedAsync(passed);

                // Runs after the base load so rights are refreshed for this window's menu entry
                // before any data is shown.
                RefreshUserSecurityRights(MenuId.ClearinghouseFile);

                // The table is disposed when the method exits, so its rows are used only within
                // this method.
                using var prFileTable = new WahooTable<PrFile>();

                WahooTableConfiguration(prFileTable);

                prFileTable.Rows.SuppressChangeNotifications = true;

                // Only active, non-retired employees with both a license number and type are read,
                // and they come back sorted by last name.
                await prFileTable.PrepareWahooQueryAndReadResults("SELECT LastName, FirstName, State, DateOfBirth, LicNbr, LicType " +
                    "FROM PrFile " +
                    "WHERE LicNbr IS NOT NULL AND LicType IS NOT NULL " +
                    "AND RetiredDate IS NULL AND ActiveStatus='A' " +
                    "ORDER BY LastName");

                prFileTable.Rows.SuppressChangeNotifications = false;

                FillDataGrid(prFileTable.Rows);

                HideBusy();
            }
            catch (Exception ex)
            {
                HideBusy(true);
                _logger?.LogError(ex, "Unable to load Clearinghouse File.");
                WpfMessageBox.WpfMessageBox.Show(WpfWindow,
                    "Unable to load Clearinghouse File.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
            }
        }
    }
}
