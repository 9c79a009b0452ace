/*
 * Drives a report-viewer window for a single Crystal Reports document. LoadData finds the report
 * in an XML report list, falling back to a custom list. It then loads the .rpt file, points its
 * database tables at the configured SQL Server, fills image objects from a graphics table, and
 * builds one parameter control per shown report parameter. When the report tab is selected,
 * TabSelectionChanged checks and pushes those values into the report, rewrites "parameterstring"
 * formulas, applies orientation and margins, and publishes the result through CrystalReport. Relay
 * commands save, share, delete and reapply named parameter sets through WahooTable, and save or
 * restore margins kept in inches.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DravelorReportViewer.Helpers;
using CogUiFramework.Services;
using Galteza.Data.Converters;
using WpfClientPrep;
using DravelorReportViewer.Interfaces;
using DravelorReportViewer.Model;
using DravelorReportViewer.Views;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;
using Microsoft.Data.SqlClient;
using WahooORM;


namespace DravelorReportViewer.ViewModel
{
	public class ReportViewerViewModel : BindableBase
	{
		/// <summary>
		/// Parameter wrappers built by LoadData in report order. Every command and
		/// TabSelectionChanged walk this list, and LoadData replaces it with a new list rather than
		/// clearing it.
		/// </summary>
		public List<ReportViewerParameter> RvParameterList = new List<ReportViewerParameter>();

		/// <summary>
		/// Table with byte-array columns Image1 to Image7 and one row. SetupInternalReportGraphics
		/// writes image blobs into row 0, and the table is bound as the data source of each
		/// subreport table named graphicdata.
		/// </summary>
		private DataTable _graphicsTable;
		/// <summary>
		/// First text seen of a "parameterstring" formula, with its "replacehere" marker still in
		/// place. Later runs copy it back into the formula before substituting again. An empty
		/// value means no template has been captured yet.
		/// </summary>
		private string _gOrigParamString = "";
		private string _odbcDriverName = "";
		/// <summary>
		/// Provider value forced into every table's logon properties by SetupTableLogOnInfo.
		/// LoadData replaces this default with the newest native-client version whose ODBC driver
		/// is installed.
		/// </summary>
		private string _sqlProvider = "SQLNCLI";
		/// <summary>
		/// Zoom steps in percent. The default CurrentZoomIndex of 2 selects ZoomValues[2], which is
		/// 100.
		/// </summary>
		public readonly List<int> ZoomValues = new List<int> { 50, 75, 100, 125, 150, 200, 400 };

		private readonly IShowWindowService _winService;
		private readonly object _windowOwner;
		private readonly int _reportId;
		private readonly string _reportParameters;
		private readonly string _passedDbName;
		private readonly bool _immediatelyRunReport;
		private readonly bool _printOnly;
		private readonly bool _useSpecialPrint;
		/// <summary>
		/// Result of the last image-password dialog. Null or false means the dialog was cancelled
		/// or closed.
		/// </summary>
		private bool? _imagePasswordResult;
		private readonly IReportView _reportView;
		/// <summary>
		/// Server, database and credentials that SetupTableLogOnInfo copies into each table's logon
		/// info. It is set in LoadData, so SetupTableLogOnInfo must not run before it.
		/// </summary>
		private ConnectionInfo _connectionInfo;
		/// <summary>
		/// Built in the full constructor and read for its separate parts: server, catalog, user and
		/// password. The parameterless constructor leaves it null.
		/// </summary>
		private readonly SqlConnectionStringBuilder _gConnectionString;
		/// <summary>
		/// Report loaded and configured by LoadData. It is handed to CrystalReport only after
		/// TabSelectionChanged succeeds. It is null when the load fails or before LoadData runs.
		/// </summary>
		private ReportDocument _tmpCrystalReport;
		private ObservableCollection<UserControl> _parameterList = new ObservableCollection<UserControl>();
		private int _currentZoomIndex = 2;
		private string _savedParameterName = string.Empty;
		private string _imagePasswordBoxPassText = string.Empty;
		private bool _canReportBeDisplayed = true;
		private ReportDetail _currentReportDetail;
		private ReportDocument _crystalReport;
		private SavedParameterHeader _selectedSavedParameter;
		private bool _noCrossTabs;
		private bool _reportLoaded;
		private bool _isShowGroupTreeChecked;
		private bool _noParams;
		private ReportSavedMargins _defaultMargins;
		/// <summary>
		/// User-editable margins, in inches as strings. They start from the report's own margins
		/// and are then read from the report's .margin file.
		/// </summary>
		private ReportSavedMargins _customMargins;
		/// <summary>
		/// Saved parameter headers for this report that belong to the current user or are shared.
		/// </summary>
		private WahooTable<SavedParameterHeader> _savedParameterList;

		public RelayCommand RunReport { get; protected set; }

		public RelayCommand ApplyMargin { get; protected set; }

		public RelayCommand RestoreDefaultMargins { get; protected set; }

		public RelayCommand ResetParameters { get; protected set; }

		public RelayCommand SaveParameterSet { get; protected set; }

		public RelayCommand SaveMargins { get; protected set; }

		public RelayCommand DeleteSavedParameterSet { get; protected set; }

		public RelayCommand ShareSavedParameterSet { get; protected set; }

		public RelayCommand ApplySavedParameterSet { get; protected set; }

		public ReportDetail CurrentReportDetail
		{
			get => _currentReportDetail;
			set => SetProperty(ref _currentReportDetail, value);
		}


		public ReportDocument CrystalReport
		{
			get => _crystalReport;
			set => SetProperty(ref _crystalReport, value);

		}

		public SavedParameterHeader SelectedSavedParameter
		{
			get => _selectedSavedParameter;
			set => SetProperty(ref _selectedSavedParameter, value);

		}

		public ObservableCollection<UserControl> ParameterList
		{
			get => _parameterList;
			set => SetProperty(ref _parameterList, value);

		}

		public int CurrentZoomIndex
		{
			get => _currentZoomIndex;
			set => SetProperty(ref _currentZoomIndex, value);

		}

		public string SavedParameterName
		{
			get => _savedParameterName;
			set => SetProperty(ref _savedParameterName, value);

		}

		public string ImagePasswordBoxPassText
		{
			get => _imagePasswordBoxPassText;
			set => SetProperty(ref _imagePasswordBoxPassText, value);
		}

		public bool NoCrossTabs
		{
			get => _noCrossTabs;
			set => SetProperty(ref _noCrossTabs, value);

		}

		public bool ReportLoaded
		{
			get => _reportLoaded;
			set => SetProperty(ref _reportLoaded, value);

		}

		public bool CanReportBeDisplayed
		{
			get => _canReportBeDisplayed;
			set => SetProperty(ref _canReportBeDisplayed, value);
		}

		public bool IsShowGroupTreeChecked
		{
			get => _isShowGroupTreeChecked;
			set => SetProperty(ref _isShowGroupTreeChecked, value);
		}

		public bool NoParams
		{
			get => _noParams;
			set => SetProperty(ref _noParams, value);
		}

		public ReportSavedMargins DefaultMargins
		{
			get => _defaultMargins;
			set => SetProperty(ref _defaultMargins, value);
		}
		public ReportSavedMargins CustomMargins
		{
			get => _customMargins;
			set => SetProperty(ref _customMargins, value);
		}

		public WahooTable<SavedParameterHeader> SavedParameterList
		{
			get => _savedParameterList;
			set => SetProperty(ref _savedParameterList, value);

		}

		/// <summary>
		/// TabSelectionChanged compares GetReportTab() with (int)Report, which is 1, so this order
		/// must match the order of the view's tabs.
		/// </summary>
		public enum TabPageIndex
		{
			Parameters,
			Report,
			Margins,
		}

		/// <summary>
		/// Chains to the parameterless constructor first, so that every command exists. It then
		/// stores the launch options that LoadData and TabSelectionChanged read later.
		/// PassedDatabaseName is assigned before GetConnectionString is called.
		/// </summary>
		public ReportViewerViewModel(IShowWindowService winService, object windowOwner, int reportId,
			string reportParameters, bool immediatelyRunReport, bool printOnly, bool useSpecialPrint,
			bool showGroupTree, IReportView rptView, string passedDbName, bool noParameterPrint) : this()
		{
			_winService = winService;
			_windowOwner = windowOwner;
			_reportId = reportId;
			_reportParameters = reportParameters;
			_immediatelyRunReport = immediatelyRunReport;
			_printOnly = printOnly;
			_useSpecialPrint = useSpecialPrint;
			IsShowGroupTreeChecked = showGroupTree;
			NoParams = noParameterPrint;
			_reportView = rptView;
			_passedDbName = passedDbName;
			GlobalStorage.PassedDatabaseName = _passedDbName;
			_gConnectionString = new SqlConnectionStringBuilder(GlobalStorage.GetConnectionString());
		}

		/// <summary>
		/// Wires every command to its handler and nothing else. Because this constructor leaves
		/// _gConnectionString and _reportView null, LoadData and TabSelectionChanged need the full
		/// constructor.
		/// </summary>
		public ReportViewerViewModel()
		{
			RunReport = new RelayCommand(RunReportAsync);
			ApplyMargin = new RelayCommand(ApplyMarginAsync);
			RestoreDefaultMargins = new RelayCommand(RestoreDefaultMarginsAsync);
			ResetParameters = new RelayCommand(ResetParametersAsync);
			SaveParameterSet = new RelayCommand(SaveParameterSetAsync);
			ApplySavedParameterSet = new RelayCommand(ApplySavedParameterSetAsync);
			SaveMargins = new RelayCommand(SaveMarginsAsync);
			DeleteSavedParameterSet = new RelayCommand(DeleteSavedParameterSetAsync);
			ShareSavedParameterSet = new RelayCommand(ShareSavedParameterSetAsync);
		}

		/// <summary>
		/// Toggles sharing of a saved set. Anyone may share an unshared set, but only its owner may
		/// unshare it. In any other case nothing changes. Any change is written by saving the whole
		/// header list.
		/// </summary>
		private async Task ShareSavedParameterSetAsync(object param)
		{
			var savedparamset = param as SavedParameterHeader;
			if (savedparamset != null)
			{
				if (!savedparamset.IsShared)
				{
					savedparamset.IsShared = true;
					await SavedParameterList.UpdateAsync();
				}
				else
				{
					if (savedparamset.UserId == GlobalData.GlobalUser.UserId)
					{
						savedparamset.IsShared = false;
						await SavedParameterList.UpdateAsync();
					}
				}
			}
		}


		/// <summary>
		/// Only the owner of a set can delete it. A null or non-header argument gives a null
		/// UserId, so nothing happens. The detail rows are deleted and saved before the header row
		/// is removed. HasParameters then reflects whether any saved set remains.
		/// </summary>
		private async Task DeleteSavedParameterSetAsync(object param)
		{
			var paramitem = param as SavedParameterHeader;
			if (paramitem?.UserId == GlobalData.GlobalUser.UserId)
			{
				var res = MessageBoxService.ShowWithResult(
					_windowOwner,
					"Are you sure you want to delete the selected saved parameter set?",
					"Dravelor Report Viewer", MsgBoxButton.YesNo, MsgBoxImage.Exclamation);
				if (res == MsgBoxResult.Yes)
				{
					foreach (var parameterDetail in paramitem.ParameterDetails.Rows.ToList())
						paramitem.ParameterDetails.DeleteRow(parameterDetail);
					await paramitem.ParameterDetails.UpdateAsync();
					SavedParameterList.DeleteRow(paramitem);
					await SavedParameterList.UpdateAsync();
					CurrentReportDetail.HasParameters = SavedParameterList.Rows.Any();
				}
			}
		}

		/// <summary>
		/// Writes to ReportDataPath/&lt;ReportFileName&gt;.margin, the same path that LoadData
		/// reads. Nothing is written when CustomMargins is null.
		/// </summary>
		private Task SaveMarginsAsync(object param)
		{
			CustomMargins?.SaveMargins(Path.Combine(GlobalStorage.ReportDataPath,
				CurrentReportDetail.ReportFileName + ".margin"));
			return Task.FromResult(true);
		}

		/// <summary>
		/// Clears the passed-in parameter strings. It then empties each control and refills it with
		/// the rows saved under the selected header for that control's ParameterName.
		/// </summary>
		private async Task ApplySavedParameterSetAsync(object param)
		{
			if (SelectedSavedParameter != null)
			{
				CurrentReportDetail.PassedParams.Clear();
				foreach (var rvParam in RvParameterList)
				{
					rvParam.ClearParameterData();
					rvParam.LoadParameter(
						await LoadParameterValues(rvParam.ParameterName,
							SelectedSavedParameter.SavedParamHeaderId));
				}
			}
		}

		/// <summary>
		/// At least one control must have SaveCheck set, or a message is shown instead. The dialog
		/// binds to this view model, so it fills SavedParameterName. The header is saved before the
		/// detail rows are built, because each detail row is stamped with
		/// newSavedParam.SavedParamHeaderId.
		/// </summary>
		private async Task SaveParameterSetAsync(object param)
		{
			if (RvParameterList.Any(pr => pr.SaveCheck))
			{
				var result =
					_winService.ShowDialog<SaveReportParameters>(_windowOwner, this);
				if (result.GetValueOrDefault(false))
				{
					var newSavedParam = SavedParameterList.NewRow();
					newSavedParam.Name = SavedParameterName;
					newSavedParam.ReportId = CurrentReportDetail.ReportId;
					newSavedParam.UserId = GlobalData.GlobalUser.UserId;
					newSavedParam.IsShared = false;
					newSavedParam.CanDelete = true;
					newSavedParam.CanShare = true;
					await SavedParameterList.UpdateAsync();
					newSavedParam.ParameterDetails = new WahooTable<SavedParameterDetail>
					{
						PortalInterfaceCalls = WahooConnection
					};
					// Prepares a detail table with the SavedParameterDetail layout so new rows can
					// be added. ReadAllAsync is never called on it, so no existing rows are
					// loaded.
					await newSavedParam.ParameterDetails.PrepareReadAsync(
						"select * from SavedParameterDetail where ParamDetailId = -1",
						"SavedParameterDetail");
					foreach (var paramitem in RvParameterList)
						if (paramitem.SaveCheck)
							paramitem.SaveParameter(newSavedParam.ParameterDetails,
								newSavedParam.SavedParamHeaderId);
					await newSavedParam.ParameterDetails.UpdateAsync();
					SavedParameterName = string.Empty;
					CurrentReportDetail.HasParameters = true;
				}
			}
			else
			{
				MessageBoxService.ShowWithResult(_windowOwner,
					"Please make sure at least one parameter is marked to be saved.",
					"No Parameters Marked For Saving", MsgBoxButton.OK, MsgBoxImage.Exclamation);
			}
		}

		/// <summary>
		/// Clears the passed-in strings and every control's data, and deselects the saved set. It
		/// does not touch the report itself.
		/// </summary>
		private Task ResetParametersAsync(object param)
		{
			CurrentReportDetail.PassedParams.Clear();
			foreach (var rvParam in RvParameterList)
			{
				rvParam.ClearParameterData();
			}
			SelectedSavedParameter = null;
			return Task.FromResult(true);
		}

		/// <summary>
		/// Copies all six default fields, including orientation and special print, then pushes the
		/// margins into the loaded report.
		/// </summary>
		private Task RestoreDefaultMarginsAsync(object param)
		{
			CustomMargins.TopMargin = DefaultMargins.TopMargin;
			CustomMargins.LeftMargin = DefaultMargins.LeftMargin;
			CustomMargins.RightMargin = DefaultMargins.RightMargin;
			CustomMargins.BottomMargin = DefaultMargins.BottomMargin;
			CustomMargins.IsLandscape = DefaultMargins.IsLandscape;
			CustomMargins.UseSpecialPrint = DefaultMargins.UseSpecialPrint;
			ApplyMargins();
			return Task.FromResult(true);
		}

		/// <summary>
		/// Splits on '|' and keeps empty pieces. For example, "a||b" gives ["a", "", "b"], while a
		/// null or empty string gives an empty list.
		/// </summary>
		private List<string> ParseReportParameterString(string parameters)
		{
			var paramList = new List<string>();
			if (string.IsNullOrEmpty(parameters))
				return paramList;
			var paramarray = parameters.Split('|');
			paramList.AddRange(paramarray);
			return paramList;
		}

		private Task ApplyMarginAsync(object param)
		{
			ApplyMargins();
			return Task.FromResult(true);
		}

		/// <summary>
		/// Only switches to the report tab. The report itself is built in TabSelectionChanged.
		/// </summary>
		private Task RunReportAsync(object param)
		{
			_reportView.SetReportTab(TabPageIndex.Report);
			return Task.FromResult(true);
		}

		/// <summary>
		/// Does nothing unless the report tab is selected and a report is loaded. A first pass
		/// checks required values and pushes them. It stops on the Parameters tab at the first
		/// failure. After Refresh, a second pass pushes every parameter again. Formulas,
		/// suppression, orientation, publishing and margins follow, in that order.
		/// </summary>
		public void TabSelectionChanged()
		{
			if (_reportView.GetReportTab() != (int)TabPageIndex.Report) return;

			if (_tmpCrystalReport == null) return;
			CanReportBeDisplayed = true;
			using (new OverrideCursor(Cursors.Wait))
			{
				foreach (var rvParam in RvParameterList)
				{
					// A parameter with no prompt text has no required check. It is pushed right
					// away, and a failed push blocks display.
					if (rvParam.CrystalParameter.PromptText == null)
					{
						if (!rvParam.UpdateCrystalParameter(_tmpCrystalReport, MessageBoxService, _windowOwner,
							_gConnectionString.ConnectionString))
						{
							CanReportBeDisplayed = false;
							_reportView.SetReportTab(TabPageIndex.Parameters);
							return;
						}
					}
					else
					{
						// Prompt text ending in "!" marks a required parameter. The first pass
						// skips other parameters, and the second pass pushes them.
						if (!rvParam.CrystalParameter.PromptText.EndsWith("!"))
						{
							continue;
						}

						// An empty list, a single empty string or a single " Thru " all count as
						// missing. For example, ["", "x"] has two entries and passes.
						var rangeparams = rvParam.GetValueStrings();
						var rp = "";
						if (rangeparams.Count == 1)
							rp = rangeparams[0];
						if (rp == " Thru ")
							rp = "";
						if ((rangeparams.Count == 0) || ((rangeparams.Count == 1) && (rp == "")))
						{
							// Removes the trailing marker for the message, so "Region!" is shown
							// as "Region".
							var promptText = rvParam.CrystalParameter.PromptText;
							if (promptText.EndsWith("!"))
								promptText = promptText.Substring(0, promptText.Length - 1);
							if (rvParam.CrystalParameter.EnableAllowMultipleValue)
								MessageBoxService.ShowWithResult(_windowOwner,
									"Entry required for " + promptText +
									"\n(remember to hit add on multiple item parameters.)", "Parameter Validation",
									MsgBoxButton.OK, MsgBoxImage.Exclamation);
							else
								MessageBoxService.ShowWithResult(_windowOwner, "Entry required for " + promptText,
									"Parameter Validation",
									MsgBoxButton.OK, MsgBoxImage.Exclamation);
							CanReportBeDisplayed = false;
							_reportView.SetReportTab(TabPageIndex.Parameters);
							return;
						}

						if (rvParam.UpdateCrystalParameter(_tmpCrystalReport, MessageBoxService, _windowOwner,
							_gConnectionString.ConnectionString))
						{
							continue;
						}

						CanReportBeDisplayed = false;
						_reportView.SetReportTab(TabPageIndex.Parameters);
						return;
					}
				}

				// Unlike the first pass, a missing required value here only shows a message and
				// returns. It leaves CanReportBeDisplayed and the selected tab unchanged, and the
				// report is not published.
				_tmpCrystalReport.Refresh();
				foreach (var rvParam in RvParameterList)
				{
					if (rvParam.CrystalParameter.PromptText == null)
					{
						rvParam.UpdateCrystalParameter(_tmpCrystalReport, MessageBoxService, _windowOwner,
							_gConnectionString.ConnectionString);
						continue;
					}

					if (rvParam.CrystalParameter.PromptText.EndsWith("!"))
					{
						var rangeparams = rvParam.GetValueStrings();
						var rp = "";
						if (rangeparams.Count == 1)
							rp = rangeparams[0];
						if (rp == " Thru ")
							rp = "";
						if ((rangeparams.Count == 0) || ((rangeparams.Count == 1) && (rp == "")))
						{
							var promptText = rvParam.CrystalParameter.PromptText;
							if (promptText.EndsWith("!"))
								promptText = promptText.Substring(0, promptText.Length - 1);
							if (rvParam.CrystalParameter.EnableAllowMultipleValue)
								MessageBoxService.ShowWithResult(_windowOwner,
									"Entry required for " + promptText +
									"\n(remember to hit add on multiple item parameters.)", "",
									MsgBoxButton.OK, MsgBoxImage.Exclamation);
							else
								MessageBoxService.ShowWithResult(_windowOwner, "Entry required for " + promptText, "",
									MsgBoxButton.OK,
									MsgBoxImage.Exclamation);
							return;
						}
					}

					rvParam.UpdateCrystalParameter(_tmpCrystalReport, MessageBoxService, _windowOwner,
						_gConnectionString.ConnectionString);
				}

				// Matches formula names that start with "parameterstring" in any case. On the
				// first run the formula text is kept as the template; on later runs the template
				// is restored, so "replacehere" is present again.
				foreach (FormulaFieldDefinition ffd in _tmpCrystalReport.DataDefinition.FormulaFields)
				{
					var formulaName = ffd.Name;
					if (!formulaName.ToLower().StartsWith("parameterstring"))
					{
						continue;
					}

					if (string.IsNullOrEmpty(_gOrigParamString))
						_gOrigParamString = ffd.Text;
					else
						ffd.Text = _gOrigParamString;
					var sText = string.Empty;
					foreach (var rvParam in RvParameterList)
					{
						var promptText = rvParam.CrystalParameter.PromptText;
						if (promptText == null) continue;
						if (promptText.EndsWith("!"))
							promptText = promptText.Substring(0, promptText.Length - 1);
						// For each prompted parameter, adds its prompt, then each value indented
						// by 14 spaces, each followed by \par\n. For example, Region with East and
						// West gives "Region\par\n               East\par\n
						// West\par\n ".
						sText += promptText + @"\par\n ";
						var values = rvParam.GetValueStrings();
						sText = values.Aggregate(sText, (current, aStr) => current + ("              " + aStr + @"\par\n "));
					}

					sText += @"\par\n \par\n Report Executed on:  " +
					         DateTime.Now.ToString(CultureInfo.CurrentCulture);
					sText.Replace(@"\", " ")
						.Replace("\"", " ")
						.Replace("/", " ");
					// Puts the built text in place of "replacehere" in the template. The formula
					// is left empty when NoParams is set.
					sText = ffd.Text.Replace("replacehere", sText);
					ffd.Text = "";
					if (!NoParams)
						ffd.Text = sText;
					// Runs once for each matching formula. Cross-tabs follow NoCrossTabs, and the
					// text object whose text matches this heading in any case is hidden when
					// NoParams is set.
					foreach (ReportObject reportObject in _tmpCrystalReport.ReportDefinition.ReportObjects)
					{
						if (reportObject.Kind == ReportObjectKind.CrossTabObject)
							reportObject.ObjectFormat.EnableSuppress = NoCrossTabs;
						if (reportObject.Kind != ReportObjectKind.TextObject)
						{
							continue;
						}


						if (((TextObject)reportObject).Text.ToLower() ==
							"this report was created with the following parameters")
							reportObject.ObjectFormat.EnableSuppress = NoParams;
					}
				}
				// Orientation comes from CustomMargins. ApplyMargins runs after CrystalReport is
				// assigned, so the published report gets the custom margins.
				_tmpCrystalReport.PrintOptions.PaperOrientation =
					CustomMargins.IsLandscape ? PaperOrientation.Landscape : PaperOrientation.Portrait;
				CrystalReport = _tmpCrystalReport;
				ApplyMargins();
			}
		}

		/// <summary>
		/// Works on a clone of the table's logon info. The Provider property is set to _sqlProvider
		/// when its value differs (ignoring case) and added when it is absent. Server, database,
		/// user and password come from _connectionInfo.
		/// </summary>
		private TableLogOnInfo SetupTableLogOnInfo(Table table)
		{
			var tableLogonInfo = (TableLogOnInfo)table.LogOnInfo.Clone();
			var nvp = tableLogonInfo.ConnectionInfo.LogonProperties.LookupNameValuePair("Provider");
			if (nvp != null)
			{
				if (string.Compare(nvp.Value.ToString(), _sqlProvider, StringComparison.OrdinalIgnoreCase) != 0)
					tableLogonInfo.ConnectionInfo.LogonProperties.Set("Provider", _sqlProvider);
			}
			else
			{
				var providerPair = new NameValuePair2("Provider", _sqlProvider);
				tableLogonInfo.ConnectionInfo.LogonProperties.Add(providerPair);
			}

			tableLogonInfo.ConnectionInfo.ServerName = _connectionInfo.ServerName;
			tableLogonInfo.ConnectionInfo.DatabaseName = _connectionInfo.DatabaseName;
			tableLogonInfo.ConnectionInfo.UserID = _connectionInfo.UserID;
			tableLogonInfo.ConnectionInfo.Password = _connectionInfo.Password;
			return tableLogonInfo;
		}

		/// <summary>
		/// Shows the dialog bound to this view model. Cancelling returns false with no message. A
		/// wrong password shows a message and returns false. Only an exact, case-sensitive match
		/// returns true.
		/// </summary>
		private bool HandlePasswordDialog(string passwordToCompare)
		{
			using (new OverrideCursor(Cursors.Arrow))
			{
				_imagePasswordResult =
					_winService.ShowDialog<ImagePasswordDialog>(_windowOwner, this);
				if (_imagePasswordResult == false || _imagePasswordResult == null) return false;
				if (ImagePasswordBoxPassText != passwordToCompare)
				{
					MessageBoxService.ShowWithResult(_windowOwner,
						"The image password was incorrect please reload the report and try again.",
						"Image password incorrect", MsgBoxButton.OK, MsgBoxImage.Exclamation);
				}

				return ImagePasswordBoxPassText == passwordToCompare;
			}
		}

		/// <summary>
		/// Runs synchronously and returns a completed task: true on success, or false after
		/// logging. The text after the first six characters of the object name is the image
		/// category, so "Image_3" queries category 3. Every returned row writes its blob into the
		/// column named by the field's DataSource.Name, so a later row overwrites an earlier one. A
		/// password-protected row is written only after the password is entered.
		/// </summary>
		private Task SetupInternalReportGraphics(ReportObject repObj)
		{
			var imagetype = SafeConverters.SafeConvertStringToInt(repObj.Name.Substring(6));
			var blobFieldObject = (BlobFieldObject)repObj;
			var tagName = blobFieldObject.DataSource.Name;
			var row = _graphicsTable.Rows[0];
			var mySqlString = "select * from graphics where imagecategory=" + imagetype;
			try
			{
				var connection = new SqlConnection(_gConnectionString.ConnectionString);
				connection.Open();
				var myCommand = new SqlCommand(mySqlString, connection);
				var reader = myCommand.ExecuteReader();
				while (reader.Read())
				{
					var s = reader["Password"].ToString();
					if (!string.IsNullOrEmpty(s))
					{
						if(HandlePasswordDialog(s))
							row[tagName] = reader["graphic"];
					}
					else
						row[tagName] = reader["graphic"];
				}

				reader.Close();
				connection.Close();
				return Task.FromResult(true);
			}
			catch (Exception)
			{
				// The logged connection string has its password blanked.
				var safeConnectionString =
					new SqlConnectionStringBuilder(_gConnectionString.ConnectionString) { Password = string.Empty };
				ExceptionLogger.LogException(MessageBoxService, _windowOwner,
					"Problem with SQL on a parameter. Connection String = " +
					safeConnectionString.ConnectionString + "SQL Statement = " + mySqlString, "SQL Parameter Issue");
				return Task.FromResult(false);
			}
		}

		/// <summary>
		/// Converts inches to twips at 1440 per inch, so 0.5 becomes 720. If the report rejects the
		/// margins, the error is logged and the four margins fall back to the defaults. Orientation
		/// and special print are not reset.
		/// </summary>
		private void ApplyMargins()
		{
			var pg = _tmpCrystalReport.PrintOptions.PageMargins;
			var twips = Convert.ToDouble(CustomMargins.TopMargin) * 1440;
			pg.topMargin = Convert.ToInt32(twips);
			twips = Convert.ToDouble(CustomMargins.BottomMargin) * 1440;
			pg.bottomMargin = Convert.ToInt32(twips);
			twips = Convert.ToDouble(CustomMargins.RightMargin) * 1440;
			pg.rightMargin = Convert.ToInt32(twips);
			twips = Convert.ToDouble(CustomMargins.LeftMargin) * 1440;
			pg.leftMargin = Convert.ToInt32(twips);
			try
			{
				_tmpCrystalReport.PrintOptions.ApplyPageMargins(pg);
			}
			catch (Exception ex)
			{
				ExceptionLogger.LogException(MessageBoxService, _windowOwner,
					ex.Message, "Report Viewer");
				CustomMargins.TopMargin = DefaultMargins.TopMargin;
				CustomMargins.LeftMargin = DefaultMargins.LeftMargin;
				CustomMargins.BottomMargin = DefaultMargins.BottomMargin;
				CustomMargins.RightMargin = DefaultMargins.RightMargin;
			}
		}

		/// <summary>
		/// Returns an empty list for an empty name. Single quotes are doubled, so O'Brien becomes
		/// O''Brien. Each saved row becomes one range item with its start and end text and flags.
		/// </summary>
		private async Task<List<CrystalRangeParameterItem>> LoadParameterValues(string paramDescription,
			int savedParamHeaderId)
		{
			var returnList = new List<CrystalRangeParameterItem>();
			if (string.IsNullOrEmpty(paramDescription)) return returnList;
			var savedParamTable = new WahooTable<SavedParameterDetail>
			{
				PortalInterfaceCalls = WahooConnection
			};
			await savedParamTable.PrepareReadAsync(
				"select * from SavedParameterDetail where ParameterName = '" + paramDescription.Replace("'", "''") +
				"' and SavedParamHeaderId = " + savedParamHeaderId.ToString() + ";", "SavedParameterDetail");
			await savedParamTable.ReadAllAsync();
			returnList.AddRange(from row in savedParamTable.Rows
				select new CrystalRangeParameterItem
				{
					EndText = row.EndText,
					StartText = row.StartText,
					NoEndCheck = row.NoEndCheck,
					NoStartCheck = row.NoStartCheck
				});
			return returnList;
		}

		/// <summary>
		/// Loads the headers owned by the current user or shared, then reads each header's detail
		/// rows. Only the user's own sets get CanDelete and CanShare here.
		/// </summary>
		private async Task LoadSavedParametersFromDb()
		{
			SavedParameterList = new WahooTable<SavedParameterHeader>
			{
				PortalInterfaceCalls = WahooConnection,
				AutoRefresh = true
			};

			await SavedParameterList.PrepareReadAsync(
				"select * from SavedParameterHeader where ReportId = " + CurrentReportDetail.ReportId.ToString() +
				" and (UserId = " + GlobalData.GlobalUser.UserId + " or IsShared = 1)",
				"SavedParameterHeader");
			await SavedParameterList.ReadAllAsync();
			foreach (var paramitem in SavedParameterList.Rows)
			{
				paramitem.ParameterDetails = new WahooTable<SavedParameterDetail>
				{
					PortalInterfaceCalls = WahooConnection
				};

				await paramitem.ParameterDetails.PrepareReadAsync(
					"select * from SavedParameterDetail where SavedParamHeaderId = " +
					paramitem.SavedParamHeaderId, "SavedParameterDetail");
				await paramitem.ParameterDetails.ReadAllAsync();

				if (paramitem.UserId != GlobalData.GlobalUser.UserId)
				{
				}
				else
				{
					paramitem.CanDelete = true;
					paramitem.CanShare = true;
				}

			}
		}

		/// <summary>
		/// Shows a wait state for the whole load. It resolves the report entry and path, sets up
		/// graphics, provider and connection, then loads the .rpt file. Next it reads margins,
		/// fills images, sets table logons, builds the parameter controls and loads the saved sets.
		/// Any exception is logged with its inner message.
		/// </summary>
		public override async Task LoadData(object passed)
		{
			using (new OverrideCursor(Cursors.Wait))
			{
				try
				{
					ShowWait = true;
					WaitTitle = "Preparing Report";
					WaitMessage = "Please wait while report is being prepared";


					WahooConnection = await GlobalStorage.CreateWahooConnection();

					var reportDetailDataSet = new DataSet("ReportData");
					reportDetailDataSet.ReadXml(GlobalStorage.GlobalSettingsReportDataFilePath);
					var rptdetailtable = reportDetailDataSet.Tables["ReportDetail"];
					var rptcustomdetailtable = new DataTable();

					var repPath = string.Empty;
					var rptdetaillist = rptdetailtable.CreateObservableCollectionFromTable<ReportDetail>();
					var repdetail =
						rptdetaillist.FirstOrDefault(rpt => rpt.ReportId == _reportId);
					// An ID missing from the main list is looked up in the custom file instead.
					// That report's path is then under CustomReportDataPath. The method returns
					// without loading when the ID is found in neither list.
					if (repdetail == null)
					{
						if (!File.Exists(GlobalStorage.GlobalSettingsReportDataCustomFilePath)) return;
						var reportDetailCustomDataSet = new DataSet("ReportDataCustom");
						reportDetailCustomDataSet.ReadXml(GlobalStorage.GlobalSettingsReportDataCustomFilePath);
						rptcustomdetailtable = reportDetailCustomDataSet.Tables["ReportDetail"];
						var rptcustomdetaillist = rptcustomdetailtable.CreateObservableCollectionFromTable<ReportDetail>();
						repdetail =
							rptcustomdetaillist.FirstOrDefault(rpt => rpt.ReportId == _reportId);
						if (repdetail == null) return;
						repPath = Path.Combine(GlobalStorage.CustomReportDataPath, repdetail.ReportFileName + ".rpt");
					}
					else
						repPath = Path.Combine(GlobalStorage.ReportDataPath, repdetail.ReportFileName + ".rpt");

					CurrentReportDetail = repdetail;
					CurrentReportDetail.ReportFilePath = repPath;
					CurrentReportDetail.PassedParams.Clear();
					CurrentReportDetail.PassedParams = ParseReportParameterString(_reportParameters);
					CurrentReportDetail.ImmediateExec = _immediatelyRunReport;
					CurrentReportDetail.PrintOnly = _printOnly;
					CurrentReportDetail.UseSpecialPrint = _useSpecialPrint;
					if (CurrentReportDetail == null)
					{
						ShowWait = false;
						return;
					}

					_gConnectionString.InitialCatalog = _gConnectionString.InitialCatalog;
					WindowTitle = "Report Viewer - " + CurrentReportDetail.ReportName;
					// Every image column holds byte arrays, ready for blobs from the graphics
					// table.
					var paraType = Type.GetType("System.Byte[]");
					_graphicsTable = new DataTable { TableName = "Graphics" };
					if (paraType != null)
					{
						_graphicsTable.Columns.Add("Image1", paraType);
						_graphicsTable.Columns.Add("Image2", paraType);
						_graphicsTable.Columns.Add("Image3", paraType);
						_graphicsTable.Columns.Add("Image4", paraType);
						_graphicsTable.Columns.Add("Image5", paraType);
						_graphicsTable.Columns.Add("Image6", paraType);
						_graphicsTable.Columns.Add("Image7", paraType);
					}

					try
					{
						// Tries native-client drivers newest first: version 11.0 gives SQLNCLI11,
						// 10.0 gives SQLNCLI10, and the old client gives SQLNCLI. If none is
						// found, the default SQLNCLI stays, and an exception also falls back to
						// SQLNCLI.
						_odbcDriverName = "SQL Server Native Client 11.0";
						if (OdbcManager.DriverExists(_odbcDriverName))
							_sqlProvider = "SQLNCLI11";
						else
						{
							_odbcDriverName = "SQL Server Native Client 10.0";
							if (OdbcManager.DriverExists(_odbcDriverName))
								_sqlProvider = "SQLNCLI10";
							else
							{
								_odbcDriverName = "SQL Native Client";
								if (OdbcManager.DriverExists(_odbcDriverName))
									_sqlProvider = "SQLNCLI";
							}
						}
					}
					catch (Exception)
					{
						_odbcDriverName = "SQL Native Client";
						_sqlProvider = "SQLNCLI";
					}

					// Adds the single row that SetupInternalReportGraphics reads as Rows[0].
					// DataTable matches "image1" to Image1 regardless of case.
					var row = _graphicsTable.NewRow();
					row["image1"] = DBNull.Value;
					_graphicsTable.Rows.Add(row);
					_tmpCrystalReport = new ReportDocument();
					_connectionInfo = new ConnectionInfo
					{
						DatabaseName = _gConnectionString.InitialCatalog,
						ServerName = _gConnectionString.DataSource
					};
					// A database name passed in at launch overrides the catalog from the
					// connection string.
					if (!string.IsNullOrEmpty(_passedDbName))
					{
						_connectionInfo.DatabaseName = _passedDbName;
					}
					// A user ID starting with "!win!" in any case switches to integrated security,
					// and no user or password is copied.
					if (_gConnectionString.UserID.StartsWith("!win!", StringComparison.CurrentCultureIgnoreCase))
					{
						_connectionInfo.IntegratedSecurity = true;
					}
					else
					{
						_connectionInfo.IntegratedSecurity = false;
						_connectionInfo.UserID = _gConnectionString.UserID;
						_connectionInfo.Password = _gConnectionString.Password;
					}
					var paramDescriptions = new List<ParamDescription>();
					try
					{
						// A load failure is logged, the report is cleared, and the method returns
						// without building any parameters.
						_tmpCrystalReport.Load(CurrentReportDetail.ReportFilePath, OpenReportMethod.OpenReportByDefault);
					}
					catch (Exception ex)
					{
						ExceptionLogger.LogException<ReportViewerViewModel>(ex);
						_tmpCrystalReport = null;
						ShowWait = false;
						return;
					}

					// Collects one description list per parameter, in DataDefinition order. The
					// controls later index it by position in ParameterFields, so both collections
					// must list parameters in the same order.
					for (var i = 0; i < _tmpCrystalReport.DataDefinition.ParameterFields.Count; i++)
					{
						var pd = new ParamDescription {ParamDescriptionList = new List<string>()};
						for (var j = 0; j < _tmpCrystalReport.DataDefinition.ParameterFields[i].DefaultValues.Count; j++)
						{
							var defaultDescription = _tmpCrystalReport.DataDefinition.ParameterFields[i].DefaultValues[j].Description;
							pd.ParamDescriptionList.Add(defaultDescription);
						}

						paramDescriptions.Add(pd);
					}

					// These lines turn twips back into inches. For example, 720 * 100 / 1440 = 50,
					// and 50 / 100 = 0.5. The results are stored as current-culture strings, as the
					// margin boxes show them and the user types them.
					var topInches = _tmpCrystalReport.PrintOptions.PageMargins.topMargin * 100 / 1440.0;
					var bottomInches = _tmpCrystalReport.PrintOptions.PageMargins.bottomMargin * 100 / 1440.0;
					var leftInches = _tmpCrystalReport.PrintOptions.PageMargins.leftMargin * 100 / 1440.0;
					var rightInches = _tmpCrystalReport.PrintOptions.PageMargins.rightMargin * 100 / 1440.0;
					topInches /= 100.0;
					bottomInches /= 100.0;
					leftInches /= 100.0;
					rightInches /= 100.0;
					DefaultMargins = new ReportSavedMargins(leftInches.ToString(CultureInfo.CurrentCulture),
						rightInches.ToString(CultureInfo.CurrentCulture), bottomInches.ToString(CultureInfo.CurrentCulture),
						topInches.ToString(CultureInfo.CurrentCulture))
					{
						IsLandscape = _tmpCrystalReport.PrintOptions.PaperOrientation == PaperOrientation.Landscape
					};
					// Starts equal to the defaults. ReadSavedMargins then receives the .margin
					// path that SaveMarginsAsync writes.
					CustomMargins = new ReportSavedMargins(leftInches.ToString(CultureInfo.CurrentCulture),
						rightInches.ToString(CultureInfo.CurrentCulture), bottomInches.ToString(CultureInfo.CurrentCulture),
						topInches.ToString(CultureInfo.CurrentCulture))
					{
						IsLandscape = _tmpCrystalReport.PrintOptions.PaperOrientation == PaperOrientation.Landscape
					};
					CustomMargins.ReadSavedMargins(Path.Combine(GlobalStorage.ReportDataPath,
						CurrentReportDetail.ReportFileName + ".margin"));
					// For each subreport, images are fetched before its tables are bound. A
					// graphicdata table gets _graphicsTable as its data source, and every other
					// table gets the SQL logon.
					if (_tmpCrystalReport.Subreports.Count != 0)
					{
						if (_tmpCrystalReport.Subreports.Count > 0)
						{
							for (var j = 0; j < _tmpCrystalReport.Subreports.Count; j++)
							{
								foreach (ReportObject repObj in _tmpCrystalReport.Subreports[j].ReportDefinition
									.ReportObjects)
								{
									if (!repObj.Name.StartsWith("Image_", StringComparison.CurrentCultureIgnoreCase))
									{
										continue;
									}

									await SetupInternalReportGraphics(repObj);
								}

								var subtables = _tmpCrystalReport.Subreports[j].Database.Tables;
								foreach (Table table in subtables)
								{
									if (table.Name.ToLower() == "graphicdata")
									{
										table.SetDataSource(_graphicsTable);
									}
									else
									{
										var logOnInfo = SetupTableLogOnInfo(table);
										table.ApplyLogOnInfo(logOnInfo);
									}
								}
							}
						}
					}

					// Main-report images use the same category lookup. Every main-report table
					// then gets the SQL logon, with no graphicdata exception.
					foreach (ReportObject repObj in _tmpCrystalReport.ReportDefinition.ReportObjects)
					{
						if (!repObj.Name.StartsWith("Image_", StringComparison.CurrentCultureIgnoreCase))
						{
							continue;
						}

						await SetupInternalReportGraphics(repObj);
					}

					var tables = _tmpCrystalReport.Database.Tables;
					foreach (Table table in tables)
					{
						var logOnInfo = SetupTableLogOnInfo(table);
						table.ApplyLogOnInfo(logOnInfo);
					}

					// Errors from VerifyDatabase are ignored, and loading goes on.
					try
					{
						_tmpCrystalReport.VerifyDatabase();
					}
					catch (Exception)
					{
					}

					RvParameterList = new List<ReportViewerParameter>();
					// Counts every parameter field, including the skipped ones, so theCount - 1
					// stays aligned with paramDescriptions. For example, the third field uses
					// entry 2.
					var theCount = 0;
					foreach (ParameterField paramF in _tmpCrystalReport.ParameterFields)
					{
						theCount += 1;
						// Names starting with "Pm-" or "@!", and any parameter that is not a
						// report parameter, get no control.
						if (paramF.Name.StartsWith("Pm-"))
						{
							continue;
						}
						if (paramF.Name.StartsWith("@!"))
						{
							continue;
						}
						if (paramF.ReportParameterType != ParameterFieldType.ReportParameter)
						{
							continue;
						}

						// Number, currency, boolean and string parameters get string controls:
						// single, single-multi, range or range-multi. Date, date-time and time
						// parameters get a date single or date range control. Any other kind gets
						// no control.
						switch (paramF.ParameterValueType)
						{
							case ParameterValueKind.NumberParameter:
							case ParameterValueKind.CurrencyParameter:
							case ParameterValueKind.BooleanParameter:
							case ParameterValueKind.StringParameter:
								if (paramF.PromptingType == DiscreteOrRangeKind.DiscreteValue)
								{
									if (paramF.EnableAllowMultipleValue)
									{
										var rvParam = new RvStringSingleMultiParam
										{
											CrystalParameter = paramF,
											ParameterDescription = paramDescriptions[theCount - 1]
										};
										rvParam.LoadParameter(null);
										rvParam.LoadDatabaseValues(_gConnectionString.ConnectionString);
										RvParameterList.Add(rvParam);
										rvParam.CheckForPassedInParameters(CurrentReportDetail.PassedParams);
									}
									else
									{
										var rvParam = new RvStringSingleParam
										{
											CrystalParameter = paramF,
											ParameterDescription = paramDescriptions[theCount - 1]
										};
										rvParam.LoadParameter(null);
										rvParam.LoadDatabaseValues(_gConnectionString.ConnectionString);
										RvParameterList.Add(rvParam);
										rvParam.CheckForPassedInParameters(CurrentReportDetail.PassedParams);
									}
								}
								else
								{
									if (paramF.EnableAllowMultipleValue)
									{
										var rvParam = new RvStringRangeMultiParam
										{
											CrystalParameter = paramF,
											ParameterDescription = paramDescriptions[theCount - 1]
										};
										rvParam.LoadParameter(null);
										rvParam.LoadDatabaseValues(_gConnectionString.ConnectionString);
										RvParameterList.Add(rvParam);
										rvParam.CheckForPassedInParameters(CurrentReportDetail.PassedParams);
									}
									else
									{
										var rvParam = new RvStringRangeParam
										{
											CrystalParameter = paramF,
											ParameterDescription = paramDescriptions[theCount - 1]
										};
										rvParam.LoadParameter(null);
										rvParam.LoadDatabaseValues(_gConnectionString.ConnectionString);
										RvParameterList.Add(rvParam);
										rvParam.CheckForPassedInParameters(CurrentReportDetail.PassedParams);
									}
								}

								break;
							case ParameterValueKind.DateParameter:
							case ParameterValueKind.DateTimeParameter:
							case ParameterValueKind.TimeParameter:
								if (paramF.PromptingType == DiscreteOrRangeKind.DiscreteValue)
								{
									var rvParam = new RvDateSingleParam
									{
										CrystalParameter = paramF,
										ParameterDescription = paramDescriptions[theCount - 1]
									};
									rvParam.LoadParameter(null);
									rvParam.LoadDatabaseValues(_gConnectionString.ConnectionString);
									RvParameterList.Add(rvParam);
									rvParam.CheckForPassedInParameters(CurrentReportDetail.PassedParams);
								}
								else
								{
									var rvParam = new RvDateRangeParam
									{
										CrystalParameter = paramF,
										ParameterDescription = paramDescriptions[theCount - 1]
									};
									rvParam.LoadParameter(null);
									rvParam.LoadDatabaseValues(_gConnectionString.ConnectionString);
									RvParameterList.Add(rvParam);
									rvParam.CheckForPassedInParameters(CurrentReportDetail.PassedParams);
								}

								break;
						}
					}

					// Each control loads its Crystal settings. It is then shown in the collection
					// behind ParameterList, in the same order as RvParameterList.
					foreach (var rvp in RvParameterList)
					{
						rvp.LoadCrystalParameter();
						rvp.Show(ref _parameterList);
					}
					// A special-print request at launch also sets the custom margins' flag.
					if (CurrentReportDetail.UseSpecialPrint)
						CustomMargins.UseSpecialPrint = true;
					await LoadSavedParametersFromDb();
					ShowWait = false;
				}
				catch (Exception ex)
				{
					ExceptionLogger.LogException(MessageBoxService, _windowOwner,
						"There was a problem loading the selected report." + Environment.NewLine + "The problem is:" +
						Environment.NewLine + ex.Message + Environment.NewLine + ex.InnerException?.Message,
						"Problem loading report");
				}
			}
		}
	}
}
