/*
 * Drives a report design window. On load it fills a report list from a global XML file, merged
 * with an optional custom file. Picking a report from that list copies its name and ID into the
 * fields used to name new report files. New and opened .mrt files are parsed by ReportController
 * into table and parameter definitions, their data is loaded, and then the Stimulsoft designer
 * opens. The path of the last opened report is kept so the test command can show it in a viewer.
 * The save folder is read from application settings and is changed through a folder picker.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using CogUiFramework.CogUiBase.CogWindow;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CogUiFramework.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using IntelliReports.Helpers;
using IntelliReports.Model;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.Extensions;
using Galteza.Data.Tables;
using System.Data;
using System.Collections.ObjectModel;
using Stimulsoft.Report;

namespace IntelliReports.Modules
{
    /// <summary>
    /// List which stores Sql table name and check box status. Used to display saved queries in Query Preview.
    /// </summary>
    public partial class SqlTableInfo : ObservableObject
    {
        public string TableName { get; set; }

        /// <summary>
        /// The toolkit generates a public IsChecked property from this field, and setting it raises
        /// change notifications.
        /// </summary>
        [ObservableProperty]
        private bool _isChecked;

        public string name { get; set; } = string.Empty;
    }

    public partial class ReportDesignViewModel(ILogger<ReportDesignViewModel> logger) : CogBaseWindowViewModel
    {
        /// <summary>
        /// Records the exceptions caught while opening a report or loading the report XML.
        /// </summary>
        private readonly ILogger<ReportDesignViewModel> _logger = logger;

        /// <summary>
        /// Gets and sets the stimulsoft report object for the window.
        /// </summary>
        public StiReport ReportObject { get; set; } = new();

        /// <summary>
        /// Gets and sets the report title for the window.
        /// </summary>
        [ObservableProperty]
        private string _reportTitle;

        /// <summary>
        /// Gets and sets the current ReportID for the report selected.
        /// </summary>
        [ObservableProperty]
        private int _reportId;

        /// <summary>
        /// Gets and sets the folder where new reports are saved.
        /// </summary>
        [ObservableProperty]
        private string _defaultReportSaveLocation = Properties.Settings.Default.DefaultReportSaveLocation ?? string.Empty;

        /// <summary>
        /// Gets and sets the report selected in the window.
        /// </summary>
        [ObservableProperty]
        private ReportDetail _selectedReport;

        /// <summary>
        /// Gets and sets the loaded report data for the window.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<ReportDetail> _reportDetailTable;

        /// <summary>
        /// Set only by OpenExistingReport. While it is empty, TestExistingReport does nothing.
        /// Creating or modifying a report leaves it unchanged.
        /// </summary>
        private string _reportPath = string.Empty;

        /// <summary>
        /// Command to modify report tables and parameters.
        /// </summary>
        [RelayCommand]
        private void ModifyTablesAndParameters()
        {
            var openFileDialog = new Microsoft.Win32.OpenFileDialog
            {
                InitialDirectory = DefaultReportSaveLocation,
                DefaultExt = ".mrt",
                Filter = "Report files (*.mrt)|*.mrt"
            };

            var result = openFileDialog.ShowDialog();

            // ShowDialog returns a nullable bool. Only true means a file was chosen, so cancelling
            // or closing the dialog stops here.
            if (result != true) return;

            var reportPath = openFileDialog.FileName;

            // A new StiReport replaces the previous one before loading, so nothing from an earlier
            // report carries over.
            ReportObject = new StiReport();
            ReportObject.Load(reportPath);

            GaltezaWindowService.CogShowDialog<ModifyReportTablesAndParameters>(null, ReportObject);
        }

        [RelayCommand]
        private void TestExistingReport()
        {
            if (string.IsNullOrEmpty(_reportPath))
                return;

            // The viewer runs with design mode off. The flag is set back to true once
            // CogShowDialog returns.
            ReportController.IsDesignMode = false;
            GaltezaWindowService.CogShowDialog<ReportViewerWindow>(null, _reportPath);
            ReportController.IsDesignMode = true;
        }

        /// <summary>
        /// Creates a new report and saves it to the default report save location.
        /// </summary>
        [RelayCommand]
        private async Task CreateNewReportAsync()
        {
            // The checks run in this order and each one stops at its first failure, so nothing is
            // written to disk unless the folder, a non-zero ID and a title are all present.
            if (string.IsNullOrEmpty(DefaultReportSaveLocation))
            {
                WpfMessageBox.Show(WpfWindow, "The default report save location is not set. Please set the default report save location first.", "IntelliReports", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if (ReportId == 0)
            {
                WpfMessageBox.Show(WpfWindow, "The report ID cannot be zero. Please set the report ID to something other than zero.", "IntelliReports", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if (string.IsNullOrEmpty(ReportTitle))
            {
                WpfMessageBox.Show(WpfWindow, "The report name is not set. Please set the report name.", "IntelliReports", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            ReportObject = new StiReport()
            {
                ReportName = ReportTitle
            };

            // For example, folder C:\Reports, ID 42 and title Sales give C:\Reports\42_Sales.mrt.
            // The title goes into the file name exactly as typed.
            var reportFileFullPath = Path.Combine(DefaultReportSaveLocation, ReportId.ToString() + "_" + ReportTitle + ".mrt");
            ReportObject.Save(reportFileFullPath);

            // The empty report is saved before this dialog opens. The dialog gets the same
            // ReportObject instance that is parsed afterwards.
            GaltezaWindowService.CogShowDialog<ModifyReportTablesAndParameters>(WpfWindow, ReportObject);

            (List <ReportTableDefinition> reportTableDefinitionList, List<ReportParameterDefinition> reportParameterDefinitionList) = await ReportController.ParseReportTablesAndParameters(ReportObject);

            // The parsed definitions are loaded into ReportObject before the designer opens.
            await ReportController.LoadTablesData(reportTableDefinitionList, reportParameterDefinitionList, ReportObject, true);

            // New reports pass true here, while opened reports pass false.
            ReportObject.DesignV2WithWpf(true);
        }

        /// <summary>
        /// Open and existing report and loads it in the StimulSoft report designer.
        /// </summary>
        [RelayCommand]
        private async Task OpenExistingReportAsync()
        {
            // This is set before the file dialog, so it stays true even if the user cancels.
            ReportController.IsDesignMode = true;

            // The ClientGuid makes Windows remember the dialog's last folder and state separately
            // for this GUID, so no InitialDirectory is given.
            var openFileDialog = new Microsoft.Win32.OpenFileDialog
            {
                DefaultExt = ".mrt",
                Filter = "Report files (*.mrt)|*.mrt",
                ClientGuid = Galteza.Data.Common.FileDialogGuids.IntelliReports
            };

            try
            {
                var result = openFileDialog.ShowDialog();

                if (result != true) return;

                _reportPath = openFileDialog.FileName;

                ReportObject = new StiReport();
                ReportObject.Load(_reportPath);

                (List<ReportTableDefinition> reportTableDefinitionList, List<ReportParameterDefinition> reportParameterDefinitionList) = await ReportController.ParseReportTablesAndParameters(ReportObject);

                await ReportController.LoadTablesData(reportTableDefinitionList, reportParameterDefinitionList, ReportObject, true);

                ReportObject.DesignV2WithWpf(false);
            }
            catch (Exception ex)
            {
                // Failures from the dialog, the load, the parse or the data load all end here, and
                // the error is logged and shown. HideBusy(true) runs only on this path.
                _logger.LogError(ex, "An error occurred while attempting to open the report.");
                WpfMessageBox.Show(WpfWindow, "An error occurred while attempting to open the report.", "Unable to Open Report", MessageBoxButton.OK, MessageBoxImage.Error, ex: ex);
                HideBusy(true);
            }
        }

        /// <summary>
        /// Load the report detail table from the XML, and if a custom file exists, merge with whatever is already loaded.
        /// </summary>
        public Task Loaded()
        {
            try
            {
                var dt = new DataSet("ReportData");
                // ReadXml throws if the global file is missing or malformed, and the catch below
                // handles that.
                dt.ReadXml(GaltezaLocalFilePaths.GlobalSettingsReportDataFilePath);

                // The Tables indexer returns null when the DataSet has no table with this name,
                // which is why the null checks follow.
                var reportDetailDataTable = dt.Tables["ReportDetail"];

                if (File.Exists(GaltezaLocalFilePaths.GlobalSettingsReportDataCustomFilePath))
                {
                    var dtCustom = new DataSet("ReportDataCustom");
                    dtCustom.ReadXml(GaltezaLocalFilePaths.GlobalSettingsReportDataCustomFilePath);

                    var customReportDetailDataTable = dtCustom.Tables["ReportDetail"];

                    if (reportDetailDataTable != null && customReportDetailDataTable != null)
                    {
                        // Merge adds the custom rows to the global table. A custom row replaces a
                        // global row when the table has a primary key and the keys match.
                        // AcceptChanges then marks every row as unchanged.
                        reportDetailDataTable.Merge(customReportDetailDataTable);
                        reportDetailDataTable.AcceptChanges();
                    }
                }

                // If the global file has no ReportDetail table, ReportDetailTable keeps its
                // previous value, which is null on first load.
                if (reportDetailDataTable != null)
                {
                    // A new collection is built from the rows and replaces the old one, so bound
                    // views see a single property change.
                    ReportDetailTable = new ObservableCollection<ReportDetail>(Galteza.Data.Extensions.CollectionExtensions.EnumerateRows<ReportDetail>(reportDetailDataTable));
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "There was an issue loading the report XML file.");
                WpfMessageBox.Show(WpfWindow, "There was an issue loading the report XML file.", "Unable to Load Report XML", MessageBoxButton.OK, MessageBoxImage.Error, ex: ex);
            }
            // All the work here is synchronous. A completed task is returned so the window's
            // Loaded handler can await it.
            return Task.CompletedTask;
        }

        /// <summary>
        /// The toolkit calls this when SelectedReport changes. Copying the name and ID gives
        /// CreateNewReport the values it uses for the file name.
        /// </summary>
        partial void OnSelectedReportChanged(ReportDetail value)
        {
            // Clearing the selection leaves the current title and ID as they are.
            if (value == null) return;

            ReportTitle = value.ReportName;
            ReportId = value.ReportId;
        }

        [RelayCommand]
        private Task SetDefaultReportSaveLocationAsync()
        {
            // The folder picker starts at the saved setting; the folder chosen becomes the setting
            // and the save location for new reports. Cancel leaves both as they are.
            var savedLocation = Properties.Settings.Default.DefaultReportSaveLocation;
            var folderDialog = new Microsoft.Win32.OpenFolderDialog
            {
                Title = "Default report save location",
                ClientGuid = Galteza.Data.Common.FileDialogGuids.IntelliReports
            };
            // The saved folder is used as the start point only if it still exists. GetFullPath
            // turns a relative setting into an absolute path.
            if (!string.IsNullOrEmpty(savedLocation) && Directory.Exists(savedLocation))
                folderDialog.InitialDirectory = Path.GetFullPath(savedLocation);

            if (folderDialog.ShowDialog() == true)
            {
                Properties.Settings.Default.DefaultReportSaveLocation = folderDialog.FolderName;
                // Save writes the setting to disk, so later sessions start with this folder.
                Properties.Settings.Default.Save();
                // Setting the generated property raises a change notification, so bound controls
                // show the new folder.
                DefaultReportSaveLocation = folderDialog.FolderName;
            }

            return Task.CompletedTask;
        }
    }
}
