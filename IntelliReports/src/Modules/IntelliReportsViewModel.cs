/*
 * Drives a viewer window for Stimulsoft reports. OnLoadedAsync finds the report's entry in the
 * global or custom ReportDetail XML and loads its .mrt file. It then builds one viewer parameter
 * per parsed definition, sets up default and saved margins, and reads saved parameter sets from
 * the database. _rvParameterList is the shared state the commands and TabSelectionChanged work on:
 * saved sets are written from it and loaded back into it, and entering the report tab validates
 * each entry and pushes its values into StimReport before margins are applied. CustomMargins feeds
 * both ApplyMargins and the print handler, which makes printed pages black on white when colour
 * printing is off. Before OnLoadedAsync runs, the commands find an empty parameter list and null
 * margins.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using CogUiFramework.CogUiBase.CogWindow;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CogUiFramework.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using IntelliReports;
using IntelliReports.Helpers;
using IntelliReports.Model;
using IntelliReports.Modules;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.Extensions;
using Galteza.Data.Tables;
using Stimulsoft.Base.Drawing;
using Stimulsoft.Base.Theme;
using Stimulsoft.Report;
using Stimulsoft.Report.Components;
using Stimulsoft.Report.Viewer;
using Syncfusion.Windows.Shared;
using Syncfusion.Windows.Tools.Controls;
using WahooORM;
using Path = System.IO.Path;

namespace IntelliReports.Modules
{
    public partial class IntelliReportsViewModel : CogBaseWindowViewModel
    {
        /// <summary>
        /// Stores an optional logger after running the parameterless constructor; every log call
        /// uses ?., so an instance made without one simply skips logging.
        /// </summary>
        public IntelliReportsViewModel(ILogger<ReportDesignViewModel> logger) : this()
        {
            _logger = logger;
        }

        #region Constructor
        public IntelliReportsViewModel()
        {
        }
        #endregion

        #region Enums
        /// <summary>
        /// Values are cast to int and stored in TabSelection; TabSelectionChanged does its work
        /// only for Report (1) and sends the user back to Parameters (0) when validation fails.
        /// </summary>
        public enum TabPageIndex
        {
            Parameters = 0,
            Report = 1,
            Margins = 2
        }
        #endregion

        #region Fields

        /// <summary>
        /// 75, 100 and the text box margin below are the defaults; OnLoadedAsync raises them to 90,
        /// 110 and a top margin of -45 when the user font size setting is above 16.
        /// </summary>
        [ObservableProperty]
        private double _ribbonBtnHeight = 75;

        [ObservableProperty]
        private double _ribbonBarHeight = 100;

        [ObservableProperty]
        private Thickness _ribbonTxtBoxMargin = new Thickness(9, -24, 10, 2);

        /// <summary>
        /// Holds one entry per parameter definition of the loaded report, in DisplayOrder order,
        /// and is rebuilt by OnLoadedAsync; the save, apply, reset and validation paths all walk
        /// this list.
        /// </summary>
        private List<ReportViewerParameter> _rvParameterList = new();

        /// <summary>
        /// Both lists are replaced with the ones parsed from the report in OnLoadedAsync;
        /// ParamDefList is sorted by DisplayOrder before the viewer parameters are built from it.
        /// </summary>
        public List<ReportTableDefinition> TableDefList = new();
        public List<ReportParameterDefinition> ParamDefList = new();

        public readonly int[] ZoomValues = { 50, 75, 100, 125, 150, 200, 400 };

        [ObservableProperty]
        private ReportDetail _currentReportDetail = new();

        [ObservableProperty]
        private StiReport? _stimReport;

        [ObservableProperty]
        private SavedParameterHeader? _selectedSavedParameter;

        /// <summary>
        /// Filled by each viewer parameter's Show, which receives the backing field by ref; it is
        /// cleared at the start of each load.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<UserControl?> _parameterList = new();

        [ObservableProperty]
        private int _tabSelection;

        [ObservableProperty]
        private int _reportCurrentPageNumber;

        [ObservableProperty]
        private int _currentZoomIndex = 2;

        [ObservableProperty]
        private string _windowTitle = string.Empty;

        [ObservableProperty]
        private string _savedParameterName = string.Empty;

        [ObservableProperty]
        private string _imagePasswordBoxPassText = string.Empty;

        /// <summary>
        /// When true, TabSelectionChanged disables every enabled crosstab component on all report
        /// pages before the report is shown.
        /// </summary>
        [ObservableProperty]
        private bool _noCrossTabs;

        [ObservableProperty]
        private bool _reportLoaded;

        /// <summary>
        /// Reset to true each time the report tab is entered, and set to false when a parameter
        /// fails validation or cannot be written into the report.
        /// </summary>
        [ObservableProperty]
        private bool _canReportBeDisplayed = true;

        [ObservableProperty]
        private bool _isShowGroupTreeChecked;

        /// <summary>
        /// True when the argument passed to OnLoadedAsync names a file whose name starts with a
        /// numeric report id; the .mrt is then loaded from that file's folder instead of the report
        /// data path.
        /// </summary>
        private bool _useOpenFilePath;

        /// <summary>
        /// Set to the inverse of the user's show-parameter-list setting; when true, the
        /// "{AllUserParams}" text component is disabled in TabSelectionChanged.
        /// </summary>
        [ObservableProperty]
        private bool _noParams;

        /// <summary>
        /// DefaultMargins holds what the report file defined; CustomMargins starts from the same
        /// values, is overridden by the per-report .margin file, and is what ApplyMargins,
        /// SaveMargins and the print handler read.
        /// </summary>
        [ObservableProperty]
        private ReportSavedMargins? _defaultMargins;

        [ObservableProperty]
        private ReportSavedMargins? _customMargins;

        /// <summary>
        /// Saved parameter set headers for this report that the current user owns or that are
        /// shared; each row carries its own detail table, loaded in LoadSavedParametersFromDb.
        /// </summary>
        [ObservableProperty]
        private WahooTable<SavedParameterHeader> _savedParameterList = new();
        
        private readonly ILogger<ReportDesignViewModel>? _logger;

        /// <summary>
        /// Switched to "White - Optional" in OnLoadedAsync when the report theme appearance is
        /// dark.
        /// </summary>
        [ObservableProperty]
        private string _legendOptionalColor = "Black - Optional";
        #endregion

        #region Commands

        /// <summary>
        /// Toggles sharing of a saved set. Any listed set that is not shared can be shared by
        /// anyone, but a shared set is unshared only when the current user owns it; other cases
        /// change nothing and write nothing.
        /// </summary>
        [RelayCommand]
        private async Task ShareSavedParameterSetAsync(object? param, CancellationToken token)
        {
            if (param is SavedParameterHeader row)
            {
                if (!row.IsShared)
                {
                    row.IsShared = true;
                    await SavedParameterList.UpdateAsync();
                }
                else if (row.UserId == StaticData.GaltezaUserId)
                {
                    row.IsShared = false;
                    await SavedParameterList.UpdateAsync();
                }
            }
        }

        /// <summary>
        /// Removes a saved parameter set after a Yes confirmation: the child detail rows are
        /// deleted and written first, then the header.
        /// </summary>
        [RelayCommand]
        private async Task DeleteSavedParameterSetAsync(object? param, CancellationToken token)
        {
            var paramItem = param as SavedParameterHeader;

            // A null or non-header argument makes paramItem?.UserId null, which differs from the
            // user id, so those cases also return without prompting.
            if (paramItem?.UserId != StaticData.GaltezaUserId) return;

            if (WpfMessageBox.Show(WpfWindow, "Are you sure you want to delete the selected saved parameter set?",
                    "Contoso Report Viewer", MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes) return;
            
            try
            {
                //first remove child rows
                if (paramItem.ParameterDetails != null)
                {
                    foreach (var row in paramItem.ParameterDetails.Rows)
                    {
                        paramItem.ParameterDetails.DeleteRow(row);
                    }
                    await paramItem.ParameterDetails.UpdateAsync();
                }


                //remove header
                SavedParameterList.DeleteRow(paramItem);
                await SavedParameterList.UpdateAsync();

                // HasParameters follows whether any saved headers remain; deleting the last one
                // sets it to false.
                CurrentReportDetail.HasParameters = SavedParameterList.Rows.Count != 0;

            }
            catch (Exception e)
            {
                _logger?.LogError(e, "There was a problem deleting the selected parameter set.");

                WpfMessageBox.Show(WpfWindow,
                    "There was a problem deleting the selected parameter set",
                    "Unable to Delete Parameter Set", MessageBoxButton.OK, MessageBoxImage.Error);
                HideBusy(true);
            }
        }

        /// <summary>
        /// Writes CustomMargins to "&lt;ReportFileName&gt;.margin" in the report data folder, the
        /// same file OnLoadedAsync reads back for this report; nothing happens while CustomMargins
        /// is null.
        /// </summary>
        [RelayCommand]
        private void SaveMargins()
        {
            CustomMargins?.SaveMargins(Path.Combine(GaltezaLocalFilePaths.ReportDataPath,
                CurrentReportDetail.ReportFileName + ".margin"));
        }

        /// <summary>
        /// Loads the selected saved set into the viewer parameters. Each one is cleared, its stored
        /// values are looked up by parameter name and header id, and only parameters with stored
        /// values are reloaded; the others stay cleared.
        /// </summary>
        [RelayCommand]
        private async Task ApplySavedParameterSetAsync()
        {
            if (SelectedSavedParameter != null)
            {
                List<RangeParameterItem>? savedParamItems = null;

                foreach (var rvParameter in _rvParameterList)
                {
                    rvParameter.ClearParameterData();
                    savedParamItems?.Clear();
                    savedParamItems = await LoadParameterValues(rvParameter.ParameterName ?? string.Empty,
                        SelectedSavedParameter.SavedParamHeaderId);

                    if (savedParamItems.Count > 0)
                    {
                        // For parameter types other than the two multi-value string kinds, a
                        // definition with a list query gets StartDropDown with the connection
                        // string before the saved values are loaded into it.
                        if (rvParameter.ReportParameter.GetType() != typeof(RvStringSingleMultiParam) &&
                            rvParameter.ReportParameter.GetType() != typeof(RvStringRangeMultiParam) &&
                            !string.IsNullOrEmpty(rvParameter.ReportParameter.ListSqlStatement))
                        {
                                rvParameter.StartDropDown(StaticData.SqlConnectionString);
                        }

                        rvParameter.LoadParameter(savedParamItems);
                    }
                }
            }
        }

        /// <summary>
        /// Needs at least one parameter marked with SaveCheck. The SaveReportParameters dialog is
        /// resolved from the container and bound to this view model, and the save runs only when
        /// the dialog returns true.
        /// </summary>
        [RelayCommand]
        private async Task SaveParameterSetAsync(object? param, CancellationToken token)
        {
            if (_rvParameterList.Any(pr => pr.SaveCheck))
            {
                if (App.GetIoC().GetService(typeof(SaveReportParameters)) is not SaveReportParameters
                    ctrlSaveParameters) 
                    return;

                // The dialog gets this view model as Tag and DataContext and is shown modally,
                // centred on the viewer window, without minimize or saved position.
                ctrlSaveParameters.Tag = this;
                ctrlSaveParameters.DataContext = this;
                ctrlSaveParameters.Owner = WpfWindow;
                ctrlSaveParameters.IsChildWindow = true;
                ctrlSaveParameters.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                ctrlSaveParameters.SaveWindowPosition = false;
                ctrlSaveParameters.ShowMinimizeButton = false;

                if (ctrlSaveParameters.ShowDialog() == true)
                {
                    try
                    {
                        // The header row is written first; its SavedParamHeaderId is read
                        // afterwards to tag every detail row the marked parameters add.
                        var newSavedParam = SavedParameterList.NewRow();
                        newSavedParam.Name = SavedParameterName;
                        newSavedParam.ReportId = CurrentReportDetail.ReportId;
                        newSavedParam.UserId = StaticData.GaltezaUserId;
                        newSavedParam.IsShared = false;
                        newSavedParam.CanDelete = true;
                        newSavedParam.CanShare = true;

                        await SavedParameterList.UpdateAsync();

                        newSavedParam.ParameterDetails = new WahooTable<SavedParameterDetail>
                        {
                            PortalInterfaceCalls = await StaticData.CreateWahooConnection()
                        };


                        // Only PrepareReadAsync is called, without ReadAllAsync, so the detail
                        // table is set up against SavedParameterDetail and receives just the rows
                        // that SaveParameter adds below.
                        await newSavedParam.ParameterDetails.PrepareReadAsync(
                            $"select * from SavedParameterDetail where ParamDetailId = -1",
                            "SavedParameterDetail");

                        // Only parameters with SaveCheck set write their values into the new set;
                        // unmarked ones are left out of it.
                        foreach (var paramItem in _rvParameterList.Where(paramItem => paramItem.SaveCheck))
                            paramItem.SaveParameter(newSavedParam.ParameterDetails, newSavedParam.SavedParamHeaderId);

                        await newSavedParam.ParameterDetails.UpdateAsync();

                        // Clearing SavedParameterName resets the bound name for the next save, and
                        // HasParameters records that at least one set now exists.
                        SavedParameterName = string.Empty;
                        CurrentReportDetail.HasParameters = true;
                    }
                    catch (Exception exp)
                    {
                        _logger?.LogError(exp, "There was a problem saving the selected parameters.");

                        WpfMessageBox.Show(WpfWindow, "There was a problem saving the selected parameters.",
                            "Unable to Save Parameters", MessageBoxButton.OK, MessageBoxImage.Error);
                        HideBusy(true);
                    }
                }
            }
            else
            {
                // Reached when no parameter is marked; nothing is written and no dialog opens.
                WpfMessageBox.Show(WpfWindow, "Please make sure at least one parameter is marked to be saved.", "No Parameters Marked For Saving",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Clears the passed-in parameter values and each viewer parameter's data and drops the
        /// saved set selection; the report itself is not touched until the report tab is entered
        /// again.
        /// </summary>
        [RelayCommand]
        private void ResetParameters()
        {
            CurrentReportDetail?.PassedParams.Clear();

            foreach (var uc in _rvParameterList)
            {
                uc.ClearParameterData();
            }

            SelectedSavedParameter = null;
        }

        /// <summary>
        /// Copies every default margin field back, including orientation and special print;
        /// PrintInColor falls back to false when no defaults exist. ApplyMargins then pushes the
        /// result into the report.
        /// </summary>
        [RelayCommand]
        private void RestoreDefaultMargins()
        {
            if (CustomMargins == null) return;

            CustomMargins.TopMargin = DefaultMargins?.TopMargin;
            CustomMargins.LeftMargin = DefaultMargins?.LeftMargin;
            CustomMargins.RightMargin = DefaultMargins?.RightMargin;
            CustomMargins.BottomMargin = DefaultMargins?.BottomMargin;
            CustomMargins.IsLandscape = DefaultMargins?.IsLandscape;
            CustomMargins.UseSpecialPrint = DefaultMargins?.UseSpecialPrint;
            CustomMargins.PrintInColor = DefaultMargins?.PrintInColor ?? false;
            ApplyMargins();
        }

        /// <summary>
        /// Only switches the tab; validation and the transfer of values into the report happen in
        /// TabSelectionChanged.
        /// </summary>
        [RelayCommand]
        private void RunReport()
        {
            TabSelection = (int)TabPageIndex.Report;
        }
        #endregion

        #region Helpers

        /// <summary>
        /// Splits the passed parameter string on '|'; for example "A|B|" gives "A", "B" and an
        /// empty string, while null or "" gives an empty list.
        /// </summary>
        private static List<string> ParseReportParameterString(string? parameters)
        {
            return !string.IsNullOrEmpty(parameters) ? parameters.Split('|').ToList() : new List<string>();
        }

        private void ApplyMargins()
        {
            if (CustomMargins == null) return;

            StiMargins margins = new()
            {
                Top = Convert.ToDouble(CustomMargins.TopMargin),
                Bottom = Convert.ToDouble(CustomMargins.BottomMargin),
                Right = Convert.ToDouble(CustomMargins.RightMargin),
                Left = Convert.ToDouble(CustomMargins.LeftMargin)
            };

            try
            {
                if (StimReport != null)
                {
                    ReportController.SetReportMargins(StimReport, margins);

                    if (CustomMargins.IsLandscape != null) SetReportOrientation(StimReport, CustomMargins.IsLandscape.Value ? StiPageOrientation.Landscape : StiPageOrientation.Portrait);
                    
                }
                else
                {
                    // A missing report is routed into the catch below so it is handled like a
                    // failed apply.
                    throw new Exception("Report Object Is Null");
                }
            }
            catch (Exception e)
            {
                // On failure the four margins are reset from DefaultMargins; orientation, special
                // print and colour settings keep their current values.
                _logger?.LogError(e, "There was an error applying the margins.");

                CustomMargins.TopMargin = DefaultMargins?.TopMargin;
                CustomMargins.LeftMargin = DefaultMargins?.LeftMargin;
                CustomMargins.BottomMargin = DefaultMargins?.BottomMargin;
                CustomMargins.RightMargin = DefaultMargins?.RightMargin;
            }
        }

        /// <summary>
        /// Returns the stored start and end text and open-start and open-end flags for one
        /// parameter of one saved set; an empty name, no matching rows or an error all give an
        /// empty list, the error after a message.
        /// </summary>
        private async Task<List<RangeParameterItem>> LoadParameterValues(string paramDescription,
            int savedParamHeaderId)
        {
            var returnList = new List<RangeParameterItem>();

            if (string.IsNullOrEmpty(paramDescription)) return returnList;

            try
            {
                var savedParamTable = new WahooTable<SavedParameterDetail>
                {
                    PortalInterfaceCalls = await StaticData.CreateWahooConnection()
                };

                    // Single quotes in the name are doubled before it is placed in the SQL text,
                    // so a name like O'Brien is sent as 'O''Brien'.
                    await savedParamTable.PrepareReadAsync("select * from SavedParameterDetail where ParameterName = '" +
                                                           paramDescription.Replace("'", "''") + "' and SavedParamHeaderId = " +
                                                           savedParamHeaderId + ";","SavedParameterDetail");

                await savedParamTable.ReadAllAsync();

                returnList.AddRange(from SavedParameterDetail? row in savedParamTable.Rows
                    select new RangeParameterItem
                    {
                        EndText = row.EndText,
                        StartText = row.StartText,
                        NoEndCheck = row.NoEndCheck,
                        NoStartCheck = row.NoStartCheck
                    });
            }
            catch (Exception e)
            {
                _logger?.LogError(e, "There was a problem loading the parameter values.");

                WpfMessageBox.Show(WpfWindow, "There was a problem loading the parameter values.",
                    "Unable to Load Parameter Values", MessageBoxButton.OK, MessageBoxImage.Error);
                HideBusy(true);
            }

            return returnList;
        }

        /// <summary>
        /// Reads the headers for this report that the user owns or that are shared, then gives each
        /// header its own connection and a detail table filled with its SavedParameterDetail rows.
        /// </summary>
        private async Task LoadSavedParametersFromDb()
        {
            try
            {
                SavedParameterList.PortalInterfaceCalls = await StaticData.CreateWahooConnection();
                SavedParameterList.AutoRefresh = true;

                await SavedParameterList.PrepareReadAsync(
                    $"select * from SavedParameterHeader where ReportId = {CurrentReportDetail?.ReportId}" +
                    $" and (UserId = {StaticData.GaltezaUserId} or IsShared = 1)", "SavedParameterHeader");

                await SavedParameterList.ReadAllAsync();

                foreach (var row in SavedParameterList.Rows)
                {
                    row.ParameterDetails = new WahooTable<SavedParameterDetail>
                    {
                        PortalInterfaceCalls = await StaticData.CreateWahooConnection()
                    };

                    await row.ParameterDetails.PrepareReadAsync(
                        $"select * from SavedParameterDetail where SavedParamHeaderId = {row.SavedParamHeaderId}",
                        "SavedParameterDetail");
                    await row.ParameterDetails.ReadAllAsync();

                    // Only the owner's rows are marked deletable and shareable here; rows from
                    // other users' shared sets are not changed.
                    if (row.UserId == StaticData.GaltezaUserId)
                    {
                        row.CanDelete = true;
                        row.CanShare = true;
                    }
                }
            }
            catch (Exception e)
            {
                _logger?.LogError(e, "There was a problem loading the saved parameters.");

                WpfMessageBox.Show(WpfWindow, "There was a problem loading the saved parameters.",
                    "Unable to Load Parameters", MessageBoxButton.OK, MessageBoxImage.Error);
                HideBusy(true);
            }
        }

        /// <summary>
        /// Writes every viewer parameter's value into rep and stops at the first one that reports
        /// failure; an empty list yields true.
        /// </summary>
        public bool UpdateAllParameters(StiReport rep)
        {
            return _rvParameterList.All(rvp => rvp.UpdateReportParameter(rep, WpfWindow));
        }

        /// <summary>
        /// Does the pre-display work when the report tab is selected: crosstab and
        /// "{AllUserParams}" visibility, then validation of each parameter, and finally the
        /// margins. Any failed parameter switches back to the parameters tab and skips the margins.
        /// </summary>
        public void TabSelectionChanged()
        {
            if (TabSelection != (int)TabPageIndex.Report) return;

            CanReportBeDisplayed = true;

            // The wait cursor lasts until the method returns, including the early returns on
            // validation failure.
            using var waitCursor = new OverrideCursor(System.Windows.Input.Cursors.Wait);

            if (StimReport != null)
            {
                for (var pg = 0; pg < StimReport?.Dictionary.Report.Pages.Count; pg++)
                {
                    foreach (var comp in StimReport.Dictionary.Report.Pages[pg].GetComponentsList())
                    {
                        if (comp is IStiCrossTab && comp.Enabled && NoCrossTabs)
                        {
                            comp.Enabled = false;
                        }
                    }
                }
            }

            try
            {
                // The "{AllUserParams}" search only looks inside the first component of page 0,
                // which must be a container; a first component of another type throws on the cast
                // and is ignored by the outer catch.
                StiComponent? allParms = null;
            
                if (StimReport != null)
                {
                   var components = StimReport.Dictionary.Report.Pages[0];

                    if (components.Components.Count > 0)
                    {
                        allParms = StimReport.Dictionary.Report.Pages[0].Components[0];
                    }
                }

                if (allParms != null)
                {
                    var comp1 = ((StiContainer)allParms).Components;

                    var allParamPos = -1;

                    for (var j = 0; j < ((CollectionBase)comp1).Count; j++)
                    {
                        // Children that are not simple text fail the cast and are skipped by this
                        // catch, so the search moves on to the next child.
                        try
                        {
                            if ((string) ((StiSimpleText) comp1[j]).Text == "{AllUserParams}")
                            {
                                allParamPos = j;
                                break;
                            }
                        }
                        catch
                        {
                            //Not sure what the issue is, but we'll just ignore anything that tosses an exception
                        }
                    }

                    // Only the first matching text component is switched, shown when NoParams is
                    // false and hidden when it is true.
                    if (allParamPos != -1)
                        ((StiComponent)(StiSimpleText)comp1[allParamPos]).Enabled = !NoParams;
                }
            }
            catch
            {
                //Not sure what the issue is, but we'll just ignore anything that tosses an exception
            }

            foreach (var rvp in _rvParameterList)
            {
                // Parameters with no prompt text skip the required check and are only written into
                // the report; with no report loaded this counts as a failure.
                if (rvp.ReportParameter?.PromptText == null)
                {
                    if (StimReport != null && rvp.UpdateReportParameter(StimReport, WpfWindow)) continue;
                
                    CanReportBeDisplayed = false;
                    TabSelection = (int)TabPageIndex.Parameters;
                    return;
                }

                // A required parameter fails with zero value strings, or with a single one that is
                // empty or exactly "  Thru  ". For example, one value "  Thru  " becomes "" and
                // fails, while two values pass whatever they hold.
                if (rvp.ReportParameter.Required)
                {
                    var paramVals = rvp.GetValueStrings();

                    var singleWithDoubleRangePromptVal = "";

                    if (paramVals.Count == 1)
                    {
                        singleWithDoubleRangePromptVal = paramVals[0];
                    }

                    //It's a range parameter that hasn't been specified.
                    if (singleWithDoubleRangePromptVal == "  Thru  ")
                    {
                        singleWithDoubleRangePromptVal = "";
                    }

                    if (paramVals.Count == 0 || paramVals.Count == 1 && string.IsNullOrEmpty(singleWithDoubleRangePromptVal))
                    {
                        var thePrompt = rvp.ReportParameter.PromptText;

                        WpfMessageBox.Show(WpfWindow, "Entry required for " + thePrompt, "Parameter Validation",
                            MessageBoxButton.OK, MessageBoxImage.Warning);

                        CanReportBeDisplayed = false;
                        TabSelection = (int)TabPageIndex.Parameters;
                        return;
                    }
                }

                // A null report lets the parameter pass here, unlike the no-prompt branch above; a
                // false result from UpdateReportParameter returns to the parameters tab.
                if (StimReport == null || rvp.UpdateReportParameter(StimReport, WpfWindow)) continue;
            
                CanReportBeDisplayed = false;
                TabSelection = (int)TabPageIndex.Parameters;

                return;
            }

            // Margins are applied only after every parameter has passed.
            ApplyMargins();
        }

        /// <summary>
        /// Reads the orientation of the first page only; a report with no pages throws.
        /// </summary>
        public static StiPageOrientation GetReportOrientation(StiReport report)
        {
            var page = report.Pages[0];
            return page.Orientation;
        }

        /// <summary>
        /// Sets the orientation on the first page only; later pages keep their own.
        /// </summary>
        public static void SetReportOrientation(StiReport report, StiPageOrientation orientation)
        {
            var page = report.Pages[0];

            page.Orientation = orientation;
        }

        #endregion

        #region Data Load
        /// <summary>
        /// Loads the report named by IntelliReportsParameters.ReportId or by a passed file name,
        /// builds the viewer parameters, margins and saved sets, then opens the report tab or
        /// focuses the first parameter. An exception not caught by the inner blocks ends in a
        /// single load error message.
        /// </summary>
        [SuppressMessage("ReSharper", "PartialTypeWithSinglePart")]
        public override async Task OnLoadedAsync(object? passed)
        {
            using var waitCursor = new OverrideCursor(System.Windows.Input.Cursors.Wait);

            try
            {
                ShowBusy("Preparing Report");

                // Larger user fonts get taller ribbon buttons and bar and a higher text box
                // offset.
                if (AppSettings.UsrFontSize > 16)
                {
                    RibbonBtnHeight = 90;
                    RibbonBarHeight = 110;
                    RibbonTxtBoxMargin = new Thickness(9, -45, 10, 2);
                }

                ParameterList.Clear();
                LegendOptionalColor = StiUXTheme.Appearance == StiThemeAppearance.Dark ? "White - Optional" : "Black - Optional";

                // A passed file such as "1234_Sales.mrt" is split at '_' to give report id 1234
                // and turns on _useOpenFilePath; a name that does not start with a number, such as
                // "Sales_1234", fails Convert.ToInt32 and falls back to the report data path.
                if (!string.IsNullOrEmpty(passed?.ToString()))
                {
                    var parsedRptId = Path.GetFileNameWithoutExtension(passed.ToString())?.Split('_');

                    // Split always returns at least one element, so this holds whenever a file
                    // name was found.
                    if (parsedRptId is {Length: > 0})
                    {
                        _useOpenFilePath = true;
                        try
                        {
                          IntelliReportsParameters.ReportId = Convert.ToInt32(parsedRptId[0]);
                        }
                        catch
                        {
                            _useOpenFilePath = false;
                        }
                    }
                }
                else
                {
                    _useOpenFilePath = false;
                }

                // The global report list is read from XML; a missing or unreadable file throws to
                // the outer catch.
                var tableData = new DataSet("ReportData");
                tableData.ReadXml(GaltezaLocalFilePaths.GlobalSettingsReportDataFilePath);

                var globalDataTable = tableData.Tables["ReportDetail"];

                var fileToLoad = string.Empty;

                var pathToFile = _useOpenFilePath ? Path.GetDirectoryName(passed?.ToString()) ?? string.Empty : GaltezaLocalFilePaths.ReportDataPath;


                if (globalDataTable != null)
                {
                    // The report is looked up by id in the global ReportDetail table first; if it
                    // is absent there, the custom report list is tried, and a missing custom file
                    // or entry ends the load with no message.
                    var rptDtl = Galteza.Data.Extensions.CollectionExtensions.EnumerateRows<ReportDetail?>(globalDataTable)
                        .FirstOrDefault(rpt => rpt != null && rpt.ReportId == IntelliReportsParameters.ReportId);

                    if (rptDtl == null)
                    {
                        if (!File.Exists(GaltezaLocalFilePaths.GlobalSettingsReportDataCustomFilePath))
                        {
                            HideBusy(true);
                            return;
                        }

                        DataTable? customDataTable;

                        // Custom reports load from the custom report folder unless a file was
                        // passed, in which case that file's folder is used.
                        var customFileLocToUse = _useOpenFilePath
                            ? Path.GetDirectoryName(passed?.ToString()) ?? string.Empty
                            : GaltezaLocalFilePaths.CustomReportDataPath;

                        var customTableData = new DataSet("ReportDataCustom");
                        customTableData.ReadXml(GaltezaLocalFilePaths.GlobalSettingsReportDataCustomFilePath);

                        customDataTable = customTableData.Tables["ReportDetail"];

                        if (customDataTable != null)
                        {
                            rptDtl = Galteza.Data.Extensions.CollectionExtensions.EnumerateRows<ReportDetail?>(customDataTable)
                                .FirstOrDefault(rpt => rpt != null && rpt.ReportId == IntelliReportsParameters.ReportId);
                        }

                        if (rptDtl != null)
                        {
                            // Both branches build the name as "<ReportId>_<ReportFileName>.mrt";
                            // for example id 12 and file name Sales give "12_Sales.mrt".
                            fileToLoad = Path.Combine(customFileLocToUse, $"{IntelliReportsParameters.ReportId}_{rptDtl.ReportFileName}.mrt");
                        }
                        else
                        {
                            HideBusy(true);
                            return;
                        }
                    }
                    else
                    {
                        fileToLoad = Path.Combine(pathToFile, $"{IntelliReportsParameters.ReportId}_{rptDtl.ReportFileName}.mrt");
                    }

                    // A new report object replaces any previous one before the matched
                    // ReportDetail becomes current; if the global table is missing, neither
                    // happens and the file path stays empty.
                    StimReport = null;

                    StimReport = new StiReport();
                    CurrentReportDetail = rptDtl;
                }

                CurrentReportDetail.ReportFilePath = fileToLoad;

                // PassedParams and the run, print-only and special-print flags are taken from
                // IntelliReportsParameters on each load, replacing whatever the XML row held.
                CurrentReportDetail.PassedParams.Clear();
                CurrentReportDetail.PassedParams = ParseReportParameterString(IntelliReportsParameters.PassedParameters);
                CurrentReportDetail.ImmediateExec = IntelliReportsParameters.ImmediatelyRunReport;
                CurrentReportDetail.PrintOnly = IntelliReportsParameters.PrintOnly;

                CurrentReportDetail.UseSpecialPrint = IntelliReportsParameters.UseSpecialPrint;

                WindowTitle = "IntelliReports - " + CurrentReportDetail.ReportName;

                // The parameter list visibility and group tree checkbox follow the user's
                // settings.
                NoParams = !AppSettings.UsrShowReportParamList;
                IsShowGroupTreeChecked = AppSettings.UsrShowGroupTreeOnRpts;

                try
                {
                    // The handler subscribes to a static event once per instance and is removed
                    // when the window closes. The handler reads this instance's
                    // StimReport and CustomMargins when a print happens.
                    StiOptions.Engine.GlobalEvents.ReportPrinting -= StimReport_Printing;
                    StiOptions.Engine.GlobalEvents.ReportPrinting += StimReport_Printing;
                    if (WpfWindow != null)
                    {
                        // Removing before adding keeps a single Closed handler when the load runs
                        // again for the same window.
                        WpfWindow.Closed -= WpfWindow_Closed;
                        WpfWindow.Closed += WpfWindow_Closed;
                    }
                    StimReport?.Load(CurrentReportDetail.ReportFilePath);
                }
                catch (Exception e)
                {
                    _logger?.LogError(e, "There was an issue with loading the report.");

                    WpfMessageBox.Show("Test", e.Message);

                    HideBusy(true);
                    return;
                }

                //Report Parameters
                try
                {
                    if (StimReport != null)
                    {
                        // The report's data tables and parameter definitions are parsed from the
                        // loaded report; a failure here is logged and the load stops without a
                        // message.
                        var (tableDef, paramDef) = await  ReportController.ParseReportTablesAndParameters(StimReport);

                        ParamDefList = paramDef;
                        TableDefList = tableDef;

                        if (WpfWindow is ReportViewerWindow rvWin )
                        {
                            // Bookmarks show only when the report has a bookmark and the user's
                            // group tree setting is on.
                            rvWin.stiwpfviewer.ShowBookmarks = StimReport.Bookmark != null && IsShowGroupTreeChecked;
                        }
           
                    }
                }
                catch (Exception e)
                {
                    _logger?.LogError(e,"There was an issue parsing the report parameters.");

                    HideBusy(true);
                    return;
                }

                // List.Sort is not stable, so definitions with the same DisplayOrder have no fixed
                // relative order.
                ParamDefList.Sort(delegate (ReportParameterDefinition s1, ReportParameterDefinition s2)
                    { return s1.DisplayOrder.CompareTo(s2.DisplayOrder); });

                //Margins//
                if (StimReport != null)
                {
                    var p = GetReportOrientation(StimReport);
                    var reportMargins = ReportController.GetReportMargins(StimReport);
                    var top = reportMargins?.Top;
                    var bottom = reportMargins?.Bottom;
                    var left = reportMargins?.Left;
                    var right = reportMargins?.Right;

                    // DefaultMargins keeps the margins from the report file as current-culture
                    // strings, the form ReadSavedMargins, the margin boxes and ApplyMargins use.
                    // RestoreDefaultMargins and failed applies copy them back into CustomMargins.
                    DefaultMargins = new ReportSavedMargins(left?.ToString(CultureInfo.CurrentCulture),
                        right?.ToString(CultureInfo.CurrentCulture), bottom?.ToString(CultureInfo.CurrentCulture), top?.ToString(CultureInfo.CurrentCulture));

                    CustomMargins = new ReportSavedMargins(left?.ToString(CultureInfo.CurrentCulture),
                        right?.ToString(CultureInfo.CurrentCulture), bottom?.ToString(CultureInfo.CurrentCulture), top?.ToString(CultureInfo.CurrentCulture))
                    {
                        IsLandscape = p.Equals(StiPageOrientation.Landscape)
                    };

                    // The saved .margin file is looked up only in the report data folder, even
                    // when the report came from a passed file or the custom folder; SaveMargins
                    // writes the same path.
                    CustomMargins.ReadSavedMargins(Path.Combine(GaltezaLocalFilePaths.ReportDataPath,
                        CurrentReportDetail.ReportFileName + ".margin")); //individualize the margins per report. 
                }

                //rvParameterList output
                _rvParameterList = new List<ReportViewerParameter>();

                // Maps each definition to a viewer parameter class by data type and entry type.
                // Each one first tries the passed-in values and loads empty defaults when none
                // apply. An unknown entry type for string-like or date types, and a Long or
                // unlisted data type, throws and ends the load in the outer catch.
                foreach (var def in ParamDefList)
                {
                    switch (def.DataType)
                    {
                        case ReportParameterDefinition.DataTypeKind.BooleanParameter:
                        case ReportParameterDefinition.DataTypeKind.CurrencyParameter:
                        case ReportParameterDefinition.DataTypeKind.NumberParameter:
                        case ReportParameterDefinition.DataTypeKind.StringParameter:

                            switch (def.ParamEntryType)
                            {
                                case ReportParameterDefinition.EntryType.Single:
                                    var rvp = new RvStringSingleParam
                                    {
                                        ParameterName = def.ParamName,
                                        ReportParameter = def
                                    };
                                    _rvParameterList.Add(rvp);
                                    if (!rvp.CheckForPassedInParameters(CurrentReportDetail.PassedParams))
                                        rvp.LoadParameter(null);
                                    break;
                                case ReportParameterDefinition.EntryType.Range:
                                    var rpr = new RvStringRangeParam
                                    {
                                        ParameterName = def.ParamName,
                                        ReportParameter = def
                                    };
                                    _rvParameterList.Add(rpr);
                                    if (!rpr.CheckForPassedInParameters(CurrentReportDetail.PassedParams))
                                        rpr.LoadParameter(null);
                                    break;
                                case ReportParameterDefinition.EntryType.MultiRange:
                                    var rpmr = new RvStringRangeMultiParam
                                    {
                                        ParameterName = def.ParamName,
                                        ReportParameter = def
                                    };
                                    _rvParameterList.Add(rpmr);
                                    if (!rpmr.CheckForPassedInParameters(CurrentReportDetail.PassedParams))
                                        rpmr.LoadParameter(null);
                                    break;
                                case ReportParameterDefinition.EntryType.MultiSingle:
                                    var rpmsm = new RvStringSingleMultiParam
                                    {
                                        ParameterName = def.ParamName,
                                        ReportParameter = def
                                    };
                                    _rvParameterList.Add(rpmsm);
                                    if (!rpmsm.CheckForPassedInParameters(CurrentReportDetail.PassedParams))
                                        rpmsm.LoadParameter(null);
                                    break;
                                default:
                                    throw new ArgumentOutOfRangeException();
                            }

                            break;

                        // Date, DateTime and Time share the date classes: MultiSingle uses the
                        // single-date class and MultiRange uses the range class, the same as
                        // Single and Range.
                        case ReportParameterDefinition.DataTypeKind.DateParameter:
                        case ReportParameterDefinition.DataTypeKind.DateTimeParameter:
                        case ReportParameterDefinition.DataTypeKind.TimeParameter:

                            switch (def.ParamEntryType)
                            {
                                case ReportParameterDefinition.EntryType.Single:
                                    var rdp = new RvDateSingleParam
                                    {
                                        ParameterName = def.ParamName,
                                        ReportParameter = def
                                    };
                                    _rvParameterList.Add(rdp);
                                    if (!rdp.CheckForPassedInParameters(CurrentReportDetail.PassedParams))
                                        rdp.LoadParameter(null);
                                    break;
                                case ReportParameterDefinition.EntryType.Range:
                                case ReportParameterDefinition.EntryType.MultiRange:
                                    var rdrm = new RvDateRangeParam
                                    {
                                        ParameterName = def.ParamName,
                                        ReportParameter = def
                                    };
                                    _rvParameterList.Add(rdrm);
                                    if (!rdrm.CheckForPassedInParameters(CurrentReportDetail.PassedParams))
                                        rdrm.LoadParameter(null);
                                    break;
                                case ReportParameterDefinition.EntryType.MultiSingle:
                                    var rdmsm = new RvDateSingleParam
                                    {
                                        ParameterName = def.ParamName,
                                        ReportParameter = def
                                    };
                                    _rvParameterList.Add(rdmsm);
                                    if (!rdmsm.CheckForPassedInParameters(CurrentReportDetail.PassedParams))
                                        rdmsm.LoadParameter(null);
                                    break;
                                default:
                                    throw new ArgumentOutOfRangeException();
                            }

                            break;

                        case ReportParameterDefinition.DataTypeKind.IntegerParameter:
                            switch (def.ParamEntryType)
                            {
                                case ReportParameterDefinition.EntryType.Single:
                                    var rip = new RvIntegerSingleParam
                                    {
                                        ParameterName = def.ParamName,
                                        ReportParameter = def
                                    };
                                    _rvParameterList.Add(rip);
                                    if (!rip.CheckForPassedInParameters(CurrentReportDetail.PassedParams))
                                        rip.LoadParameter(null);
                                    break;
                                case ReportParameterDefinition.EntryType.Range:
                                    var rirp = new RvIntegerRangeParam
                                    {
                                        ParameterName = def.ParamName,
                                        ReportParameter = def
                                    };
                                    _rvParameterList.Add(rirp);
                                    if (!rirp.CheckForPassedInParameters(CurrentReportDetail.PassedParams))
                                        rirp.LoadParameter(null);
                                    break;
                                case ReportParameterDefinition.EntryType.MultiSingle:
                                    var rimp = new RvIntegerSingleMultiParam
                                    {
                                        ParameterName = def.ParamName,
                                        ReportParameter = def
                                    };
                                    _rvParameterList.Add(rimp);
                                    if (!rimp.CheckForPassedInParameters(CurrentReportDetail.PassedParams))
                                        rimp.LoadParameter(null);
                                    break;
                                // Any integer entry type other than Single, Range and MultiSingle
                                // falls to the multi-range class instead of throwing.
                                default:
                                    var rimrp = new RvIntegerRangeMultiParam
                                    {
                                        ParameterName = def.ParamName,
                                        ReportParameter = def
                                    };
                                    _rvParameterList.Add(rimrp);
                                    if (!rimrp.CheckForPassedInParameters(CurrentReportDetail.PassedParams))
                                        rimrp.LoadParameter(null);
                                    break;
                            }

                            break;
                        case ReportParameterDefinition.DataTypeKind.LongParameter:
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }

                // Each parameter loads its definition and then adds its control to ParameterList,
                // so the controls appear in DisplayOrder.
                foreach (var pd in _rvParameterList)
                {
                    pd.LoadReportParameter();
                    pd.Show(ref _parameterList);
                }

                // These flags can only turn the margin settings on; a false value leaves whatever
                // the .margin file set.
                if (CustomMargins != null && CurrentReportDetail.UseSpecialPrint)
                    CustomMargins.UseSpecialPrint = true;  

                if (CustomMargins != null && IntelliReportsParameters.PrintInColor)
                    CustomMargins.PrintInColor = true;

            
                // Saved sets are read after the parameters exist, so a failure here shows its own
                // message but does not undo the loaded report.
                await LoadSavedParametersFromDb();

                // Immediate runs and reports with no parameters go straight to the report tab;
                // otherwise the first parameter gets focus.
                if (CurrentReportDetail.ImmediateExec)
                {
                    TabSelection = (int)TabPageIndex.Report;
                }
                else if (_rvParameterList.Count == 0)
                {
                    TabSelection = (int)TabPageIndex.Report;
                }
                else
                {
                    _rvParameterList[0].SetFocus();
                }

                HideBusy(true);
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "Unable to load the selected report.");

                WpfMessageBox.Show(WpfWindow, "Unable to load the selected report.", "Load Error",
                    MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
                HideBusy(true);
            }
        }
        #endregion

        #region StiReport Event Handlers
        /// <summary>
        /// Removes the print handler from the static event so this view model is no longer called
        /// after its window closes.
        /// </summary>
        private void WpfWindow_Closed(object? sender, EventArgs e)
        {
            StiOptions.Engine.GlobalEvents.ReportPrinting -= StimReport_Printing;
        }
        /// <summary>
        /// The static event fires for any report being printed, but this handler changes this
        /// instance's rendered report. It acts only when PrintInColor is exactly false; a null
        /// CustomMargins or null PrintInColor leaves the colours alone.
        /// </summary>
        private void StimReport_Printing(object? sender, EventArgs e)
        {
            if (CustomMargins?.PrintInColor != false) return;
            if (StimReport == null) return;

            foreach (StiPage o in StimReport.RenderedPages)
            {
                foreach (var c in o.GetComponents())
                {
                    // Text colour becomes black and component backgrounds become white; a
                    // component that implements both interfaces gets both changes.
                    if (c is IStiTextBrush iTextBrush)
                    {
                        iTextBrush.TextBrush = new StiSolidBrush(System.Drawing.Color.Black);
                    }

                    if (c is IStiBrush iBrush)
                    {
                        iBrush.Brush = new StiSolidBrush(System.Drawing.Color.White);
                    }
                }
            }
        }
        #endregion
    }
}
