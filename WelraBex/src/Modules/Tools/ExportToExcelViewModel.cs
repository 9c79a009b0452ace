/*
 * View model behind the Export to Excel window: it loads saved Excel sets from the ExcelSet table,
 * edits, checks, duplicates, saves, deletes and exports them, and runs a set's query so the window
 * can write the rows to a worksheet. Each stored row keeps its definition as XML in ExcelSetXml,
 * and that XML is turned into excelXmlRecord on load and written back from it on save.
 * LoadedExcelSet is the set being edited, while HoldExcelSet is non-null only while a set created
 * by CreateExcelSet is unsaved. Save, Cancel and Delete branch on that state, and OnLoadedAsync
 * must run first so that ExcelSetTable and each row's excelXmlRecord are filled.
 */
using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using Galteza.Data.Common;
using Galteza.Data.Tables;
using WelraBex.Common;
using SharedCode;
using Syncfusion.UI.Xaml.Grid;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using WahooORM;

namespace WelraBex.Modules.Tools
{
	public partial class ExportToExcelViewModel : GaltezaBaseViewModel
	{
		/// <summary>
		/// Assigned only by the logging constructor, so it stays null when the parameterless
		/// constructor is used alone.
		/// </summary>
		private readonly ILogger<ExportToExcelViewModel> _logger;

		// Observable Properties
		[ObservableProperty]
		private string _textQuery = "select * from equipmen";

		[ObservableProperty]
		private ExcelSet? _selectedExcelSet;

		[ObservableProperty]
		private ExcelSet? _holdExcelSet; // Reset the Set to this in case of a Cancel.

		[ObservableProperty]
		private ExcelSet? _loadedExcelSet;

		[ObservableProperty]
		private ExcelXmlParamter? _selectedParameter;

		[ObservableProperty]
		private bool _showSqlText;

		/// <summary>
		/// The names of every EntryType value, offered as choices for a parameter's entry type.
		/// </summary>
		[ObservableProperty]
		private List<string> _entryTypeList = Enum.GetNames(typeof(EntryType)).ToList();

		[ObservableProperty]
		private bool _isCreateTable;

		// Properties
		public CogSqlResults? Schema { get; set; }

		/// <summary>
		/// Raw rows filled by LoadSqlDataAsync, one object array per result row; it is reset to
		/// empty at the start of each run and after a failed batch.
		/// </summary>
		public List<object[]> DataRows { get; set; } = [];

		public WahooTable<ExcelSet> ExcelSetTable { get; } = [];

		/// <summary>
		/// The grid that DuplicateCommand scrolls to its current cell after adding a copy; while
		/// null, that scroll is skipped.
		/// </summary>
		public SfDataGrid? MyGrid { get; set; }

		// Constructor
		public ExportToExcelViewModel(ILogger<ExportToExcelViewModel> logger) : this()
		{
			// The chained this() call has run the parameterless constructor before this
			// assignment.
			_logger = logger;
		}

		public ExportToExcelViewModel() { }

		// Commands
		[RelayCommand]
		private void CreateParameter()
		{
			// Nothing is added if there is no loaded set, record or parameter list.
			LoadedExcelSet?.excelXmlRecord?.Parameters?.Add(new ExcelXmlParamter());
		}

		[RelayCommand]
		private void DeleteParameter()
		{
			if (SelectedParameter == null) { return; }
			LoadedExcelSet?.excelXmlRecord?.Parameters?.Remove(SelectedParameter);
		}

		[RelayCommand]
		private void CancelExcelSet()
		{
			if (HoldExcelSet != null)
			{
				// Restores the set that was loaded before CreateExcelSet, leaving the unsaved new
				// set.
				LoadedExcelSet = HoldExcelSet;
			}
			HoldExcelSet = null;
		}

		[RelayCommand]
		private async Task SaveExcelSetAsync()
		{
			if (LoadedExcelSet == null) { return; }

			if (string.IsNullOrEmpty(LoadedExcelSet.excelXmlRecord?.SqlStatment))
			{
				WpfMessageBox.Show(WpfWindow, "The SQL statement was not found. Unable to save.", "No SQL Statement", MessageBoxButton.OK, MessageBoxImage.Error);
				return;
			}

			// Every parameter needs SQL text, and the first one without it stops the save before
			// anything is written.
			if (LoadedExcelSet.excelXmlRecord.Parameters != null)
			{
				foreach (var item in LoadedExcelSet.excelXmlRecord.Parameters)
				{
					if (string.IsNullOrEmpty(item.ParameterSqlText))
					{
						WpfMessageBox.Show(WpfWindow, $"Parameter {item.ParamName} has no SQL text.{Environment.NewLine}Please enter the SQL text.", "Missing Parameter Text", MessageBoxButton.OK, MessageBoxImage.Error);
						return;
					}
				}
			}

			try
			{
				// A non-null hold marks a set made by CreateExcelSet, so it is added to the table
				// as a new row instead of updating an existing one.
				if (HoldExcelSet != null)
				{
					LoadedExcelSet.WahooModified = WahooRecordStatus.New;
					ExcelSetTable.Rows.Add(LoadedExcelSet);
				}

				XmlSerializer serializer = new(typeof(ExcelXmlRecord));
				StringBuilder sb = new();
				// Indent is off so that the stored XML has no added whitespace, and Async is on
				// because the writer is disposed with await using.
				XmlWriterSettings settings = new() { Async = true, Indent = false };
				await using (XmlWriter textWriter = XmlWriter.Create(sb, settings))
				{
					serializer.Serialize(textWriter, LoadedExcelSet.excelXmlRecord);
				}

				// The XML is written only after the writer is disposed, so sb holds the complete
				// document at this point.
				LoadedExcelSet.ExcelSetXml = sb.ToString().Trim();
				await ExcelSetTable.UpdateAsync(LoadedExcelSet, 0);
				// Clearing the hold turns the saved set into an ordinary row, so a later save or
				// delete acts on the table row itself.
				HoldExcelSet = null;
				WpfMessageBox.Show(WpfWindow, "Excel sets saved Successfully. ", "Save Successfully", MessageBoxButton.OK, MessageBoxImage.Information);
			}
			catch (Exception ex)
			{
				WpfMessageBox.Show(WpfWindow, "Error Saving the loaded excel set.", "Cannot Save", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
			}
		}

		[RelayCommand]
		private void CreateExcelSet()
		{
			// If nothing was loaded, the ??= below makes the hold the new set itself, which still
			// marks it as unsaved for Save and Delete.
			HoldExcelSet = LoadedExcelSet;
			LoadedExcelSet = new ExcelSet();
			HoldExcelSet ??= LoadedExcelSet;
		}

		[RelayCommand]
		public async Task DeleteExcelSetAsync()
		{
			if (LoadedExcelSet == null) { return; }

			try
			{
				if (await ShowDeleteConfirmationAsync(WpfWindow, "Are you sure you want to delete the selected set?", "WelraBex", MenuId.ExcelExport))
				{
					ShowBusy("Deleting set");
					// An unsaved new set is only dropped by going back to the held set, and no
					// database call is made.
					if (HoldExcelSet != null)
					{
						LoadedExcelSet = HoldExcelSet;
						HoldExcelSet = null;
					}
					else
					{
						// A saved set is marked deleted in the table and then written to the
						// database by UpdateAsync.
						ExcelSetTable.DeleteRow(LoadedExcelSet);
						LoadedExcelSet = null;
						await ExcelSetTable.UpdateAsync(0);
					}
					HideBusy(false);
				}
			}
			catch (Exception ex)
			{
				WpfMessageBox.Show(WpfWindow, "There was an issue deleting the loaded set.", "Deletion Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
				HideBusy(false);
			}
		}

		[RelayCommand]
		private async Task TestSetCommandAsync()
		{
			if (LoadedExcelSet?.excelXmlRecord == null)
			{ return; }

			TextQuery = LoadedExcelSet.excelXmlRecord.SqlStatment;
			if (string.IsNullOrEmpty(TextQuery))
			{
				WpfMessageBox.Show(WpfWindow, "No SQL statement entered.", "Error Running Query", MessageBoxButton.OK, MessageBoxImage.Error);
				return;
			}

			try
			{
				if (DetectModifyCommands(TextQuery))
				{
					WpfMessageBox.Show(WpfWindow, " This utility will not allow any modifications to your database.", "Sql Modification Detected", MessageBoxButton.OK, MessageBoxImage.Error);
					return;
				}

				// With PARSEONLY on, SQL Server only checks the syntax of the batch and does not
				// run it, so a passing test means the text parses, not that it returns rows.
				string sqlCommand = "SET PARSEONLY ON; " + TextQuery + "; SET PARSEONLY OFF;";

				_ = await WahooConnection.ExecuteScalerAsync(sqlCommand, 0);
				WpfMessageBox.Show(WpfWindow, "Query executed successfully. ", "Query Tested Successfully", MessageBoxButton.OK, MessageBoxImage.Information);
			}
			catch (Exception ex)
			{
				_ = WpfMessageBox.Show(WpfWindow, "There was an error testing the query.", "Error Running Query", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
			}
		}

		[RelayCommand]
		private void DuplicateCommand()
		{
			if (SelectedExcelSet == null) { return; }

			var copyName = SelectedExcelSet.Name;
			// Keeping at most 26 characters before " Copy" holds the base name to 31 characters,
			// e.g. "All PR" becomes "All PR Copy".
			if (SelectedExcelSet.Name.Length > 26)
			{
				copyName = SelectedExcelSet.Name[..26];
			}

			copyName += " Copy";
			int nameIterator = 1;
			var newName = copyName;
			// The comparison ignores case, and suffixes count up from 1: if "All PR Copy" exists
			// the name tries "All PR Copy 1", then "All PR Copy 2", until a free one is found.
			while (ExcelSetTable.Rows.Any(item => string.Equals(item.Name, newName, StringComparison.OrdinalIgnoreCase)))
			{
				newName = copyName + " " + nameIterator;
				nameIterator++;
			}

			ExcelSet newSet = ExcelSetTable.NewRow(fireUi: true);
			newSet.Name = newName;
			newSet.ExcelSetXml = SelectedExcelSet.ExcelSetXml;
			newSet.Category = SelectedExcelSet.Category;
			newSet.Description = SelectedExcelSet.Description;
			newSet.Text = SelectedExcelSet.Text;
			// Deserializing the copied XML gives the new set its own record object rather than
			// sharing the source's, so editing the copy leaves the original unchanged.
			XmlSerializer serializer = new(typeof(ExcelXmlRecord));
			using (StringReader sr = new(newSet.ExcelSetXml))
			{
				using (XmlReader reader = XmlReader.Create(sr))
				{
					newSet.excelXmlRecord = serializer.Deserialize(reader) as ExcelXmlRecord;
				}
			}

			SelectedExcelSet = newSet;

			MyGrid?.ScrollInView(MyGrid.SelectionController.CurrentCellManager.CurrentRowColumnIndex);
		}

		[RelayCommand]
		private void ViewSqlText()
		{
			// Acts as a toggle: a second call hides the SQL text, clears TextQuery and resets the
			// window's query view.
			if (ShowSqlText)
			{
				ShowSqlText = false;
				TextQuery = null;
				if (WpfWindow is ExportToExcelWindow etew)
				{
					etew.ResetViewQuery();
				}
				return;
			}

			if (LoadedExcelSet == null) { return; }

			// The SQL is built by the window from the record; if the window is another type, or
			// the result is empty, the text stays hidden.
			TextQuery = (WpfWindow as ExportToExcelWindow)?.QueryTextBuilder(LoadedExcelSet.excelXmlRecord);
			if (string.IsNullOrEmpty(TextQuery)) { return; }

			ShowSqlText = true;
			(WpfWindow as ExportToExcelWindow)?.ShowSqlQuery();
		}

		[RelayCommand]
		private void ExportExcelSet()
		{
			if (SelectedExcelSet?.excelXmlRecord == null) { return; }
			SaveFileDialog saveFileDialog = new()
			{
				Title = "Please choose the folder and filename to save the Excel set to.",
				Filter = "txt files (*.txt)|*.txt|All files (*.*)|*.*",
				FileName = LoadedExcelSet?.Name + ".txt",
				ClientGuid = FileDialogGuids.ExcelExport
			};
			if (saveFileDialog.ShowDialog(WpfWindow) != true || string.IsNullOrEmpty(saveFileDialog.FileName)) { return; }

			var sb = new StringBuilder();
			using (XmlWriter xmlWriter = XmlWriter.Create(sb))
			{
				XmlSerializer xml = new XmlSerializer(typeof(ExcelXmlRecord));
				xml.Serialize(xmlWriter, SelectedExcelSet.excelXmlRecord);
			}

			var exportExcelSetXml = sb.ToString().Trim();
			// The exported text file holds three lines (name, description and category) followed
			// by the record's XML.
			exportExcelSetXml = exportExcelSetXml.Insert(0, SelectedExcelSet.Name + Environment.NewLine + SelectedExcelSet.Description + Environment.NewLine + SelectedExcelSet.Category + Environment.NewLine);

			File.WriteAllText(saveFileDialog.FileName, exportExcelSetXml);
		}

		private static bool DetectModifyCommands(string pSqlText)
		{
			// An entry's trailing space stands for any character that is not a letter, digit or
			// underscore (a space, tab, newline, bracket, parenthesis or comment), or the end of the
			// text; entries without one ("sp_", "xp_", the sys table names) match anywhere,
			// including inside longer identifiers.
			string[] cmdArray = ["alter ", "create ", "cursor ", "declare ", "delete ", "truncate ", "drop ",
						   "exec ", "execute ", "fetch ", "insert ", "kill ", "sys ", "sysobjects", "syscolumns",
						   "table ", "update ", "sp_", "xp_", "merge ", "into ", "grant ", "revoke ", "deny ",
						   "backup ", "restore ", "shutdown ", "dbcc ", "reconfigure ", "trigger ", "writetext ",
						   "updatetext ", "openrowset", "opendatasource", "openquery"];

			// Every single quote is doubled before matching, and the keyword patterns contain no
			// quotes.
			var checkString = pSqlText.Replace("'", "''");
			// Each entry's space becomes (\W|$), e.g. "drop " matches "DROP TABLE" and "drop(" but
			// not "dropdown". Nothing checks the character before the word, so "lastupdate x"
			// matches "update ".
			return cmdArray.Any(item => System.Text.RegularExpressions.Regex.IsMatch(checkString, item.Replace(" ", @"(\W|$)"), System.Text.RegularExpressions.RegexOptions.IgnoreCase));
		}

		public async Task LoadSqlDataAsync()
		{
			try
			{
				DataRows = [];
				var sqlCall = await StaticData.CreateWahooConnection();

				// With no loaded set, no query is run and the existing Schema is read instead.
				if (LoadedExcelSet != null)
				{
					if (!string.IsNullOrEmpty(TextQuery))
					{
						if (DetectModifyCommands(TextQuery))
						{
							WpfMessageBox.Show(WpfWindow, " This utility does not allow any modifications to your database." + Environment.NewLine + "Canceling export.", "SQL Modification Detected", MessageBoxButton.OK, MessageBoxImage.Error);
							return;
						}
						ShowBusy("Running Query");
						Schema = await sqlCall.ExecuteReaderAsync(TextQuery, 0);
						HideBusy(false);
					}
					else
					{
						WpfMessageBox.Show(WpfWindow, $"No set text found {Environment.NewLine}Canceling export", "No Text Found", MessageBoxButton.OK, MessageBoxImage.Error);
						return;
					}
				}
				// Rows are read only if a query left a schema with no error and at least one row.
				if (Schema == null || Schema.Error || !Schema.HasRows)
				{ return; }
				ShowBusy("Running Query");
				CogSqlDataSet? batch;
				do
				{
					// Results are pulled in batches until the reader reports Finished; a null
					// batch ends reading early, keeping the rows already collected. A failed batch
					// drops them and leaves its error in Schema, for the window to show.
					batch = await sqlCall.ReadAsync(Schema.ReadPort, 90000);
					if (batch == null) { break; }
					if (batch.Error) { Schema.Error = true; Schema.Message = batch.ErrorMsg; DataRows = []; break; }
					for (int rowId = 0; rowId < batch.RowCount; rowId++)
					{
						object[]? rowValues = batch.Read();
						if (rowValues != null)
						{
							DataRows.Add(rowValues);
						}
					}
				} while (!batch.Finished);
			}
			catch { }
			// Reached after the batch loop ends or any exception is caught, so the busy indicator
			// is hidden in both cases.
			HideBusy(false);
		}

		public string GetSaveFileName()
		{
			SaveFileDialog saveFileDialog = new()
			{
				Title = "Please choose the folder and filename to save the worksheet to.",
				Filter = "Excel|*.xlsx|All Files|*.*",
				FileName = LoadedExcelSet?.Name + ".xlsx",
				ClientGuid = FileDialogGuids.ExcelExport
			};
			// A cancelled dialog returns an empty string, which the caller has to check before
			// writing.
			if (saveFileDialog.ShowDialog(WpfWindow) != true) { return string.Empty; }

			return saveFileDialog.FileName;
		}

		public void CreateTestTable()
		{
			// Builds twenty sample rows with ExcelSetId 0 to 19, and rows 4 to 19 share the same
			// default text, name and category.
			for (int i = 0; i < 20; i++)
			{
				ExcelSet set = ExcelSetTable.NewRow(fireUi: true);
				switch (i)
				{
					case 0:
						set.Text = "select * from prfile";
						set.ExcelSetId = i;
						set.Name = "All PR";
						set.Category = "Payroll";
						set.Description = "All the Payrolls";
						break;
					case 1:
						set.Text = "SELECT * FROM ListAccountsView";
						set.ExcelSetId = i;
						set.Name = "View All Accounts";
						set.Category = "General Ledger";
						set.Description = "All the accounts";
						break;
					case 2:
						set.Text = "SELECT * FROM FixedAssets";
						set.ExcelSetId = i;
						set.Name = "All Fixed Assets";
						set.Category = "Fixed Assets";
						set.Description = "All the fixed assets";
						break;
					case 3:
						set.Text = "areallylongtexttotestwhenthequitethiwegwewvwhrgvhweghwughuwgrgrgrgurghrighweogwgghg vhrugvrybwtewreygvbwerugvwerhfiuwehfiwehfwuiehfuiwefiwehfuiwehfuhfiuwefuwheufihefhwieufhwehfieuwhfufiwehfuwehf ewfwegfweihgwehgweihgowheogiwegiwehgeigowigwiehgwoehgiowhgiwhgoiwehgiwehgoiwehiwoeghowdvlkhgwegwegfwdfhwe jgreghejrwhgruighwghweghweoigweigewgw0g9eu34y3";
						set.ExcelSetId = i;
						set.Name = "Fixed Assets";
						set.Category = "Fixed Assets";
						break;
					default:
						set.Text = "SELECT * FROM ListAccountsView";
						set.ExcelSetId = i;
						set.Name = "View All Accounts";
						set.Category = "General Ledger";
						break;
				}
			}
		}

		public override async Task OnLoadedAsync(object? passed)
		{
			try
			{
				await base.OnLoadedAsync(passed);
				RefreshUserSecurityRights(MenuId.ExcelExport);
				ShowBusy("Loading Export to Excel");
				WahooTableConfiguration(ExcelSetTable);
				// Change notifications are switched off for the bulk read and then switched back
				// on after it.
				ExcelSetTable.Rows.SuppressChangeNotifications = true;
				await ExcelSetTable.PrepareWahooQueryAndReadResults("SELECT * FROM ExcelSet", 0);
				ExcelSetTable.Rows.SuppressChangeNotifications = false;

				XmlSerializer serializer = new(typeof(ExcelXmlRecord));
				// Each row's stored XML is parsed into excelXmlRecord, so any row whose XML fails
				// to parse stops the loop and shows the load error.
				foreach (ExcelSet item in ExcelSetTable.Rows)
				{
					using (StringReader sr = new(item.ExcelSetXml))
					{
						using (XmlReader reader = XmlReader.Create(sr))
						{
							item.excelXmlRecord = serializer.Deserialize(reader) as ExcelXmlRecord;
						}
					}
				}
			}
			catch (Exception ex)
			{
				WpfMessageBox.Show(WpfWindow, "Unable to load Export to Excel.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
				HideBusy(true);
			}
			HideBusy(false);
		}
	}
}
