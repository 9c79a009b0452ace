/*
 * Maintains source-of-entry (GLSOE) records, each with an ordered list of GLsoeRf field rows, for
 * a window whose grid edits those rows. OnLoadedAsync configures both tables and calls
 * OnRefreshAsync, which reads every SOE and every field row in two queries and hands each SOE its
 * own ReferenceTable holding its rows in DisplaySeq order. It also builds FieldList from the
 * GLTrans column names. Changing the current record trims FieldList and sets CanAddField by SOE
 * code. Saving validates the rows, applies ReorderRows, rejects duplicate fields, writes the
 * parent and then the children, and reloads. _oldLine, set on selection, drives the reordering.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Logging;
using Galteza.Data.Common;
using Galteza.Data.Extensions;
using Galteza.Data.Tables;
using WelraBex.Common;
using Syncfusion.UI.Xaml.Grid;
using WahooORM;

namespace WelraBex.Modules.GeneralLedger
{
    public partial class SoeViewModel : CogMaintBaseViewModel<GLSOE>
    {
        /// <summary>
        /// DisplaySeq of the selected field when it was selected; ReorderRows compares the edited
        /// value against it to decide which rows shift, and restores it when the new value is below
        /// 1.
        /// </summary>
        private int _oldLine;
        /// <summary>
        /// Text passed to OnLoadedAsync; the next refresh uses it once to choose the current record
        /// by its SOE column, then sets it to null.
        /// </summary>
        private string _codeParam;

        private readonly ILogger<SoeViewModel>? _logger;

        /// <summary>
        /// Row selected in the fields grid; its generated change hook records _oldLine.
        /// </summary>
        [ObservableProperty] private GLsoeRf? _selectedField;

        /// <summary>
        /// Gates AddField; only the logger constructor and OnCurrentItemChangedAsync set it.
        /// </summary>
        [ObservableProperty] private bool _canAddField;

        /// <summary>
        /// Problem text built by ValidateRecord and shown by OnSaveChangesAsync; reset at the start
        /// of each validation.
        /// </summary>
        private string? _invalidFields = string.Empty;

        /// <summary>
        /// All SOE rows; after a refresh it becomes the grid's item source.
        /// </summary>
        private readonly WahooTable<GLSOE> _soeTable = new();

        /// <summary>
        /// Field rows of every SOE, read in one query and then split among the SOEs' own
        /// ReferenceTables.
        /// </summary>
        private readonly WahooTable<GLsoeRf> _soeRfTable = new();

        /// <summary>
        /// Column names offered for a field row: rebuilt from GLTrans on refresh, then trimmed per
        /// SOE code.
        /// </summary>
        public List<string> FieldList { get; } = new();
        /// <summary>
        /// Names removed from FieldList for the current SOE. The next record change adds them back
        /// before removing any, so removals never pile up. Example: leaving AP re-adds FACode, and
        /// the next SOE then removes only what its own code requires.
        /// </summary>
        private readonly List<string> _originalFieldList = new();

        /// <summary>
        /// Chains to the parameterless constructor, so printing is enabled here too.
        /// </summary>
        public SoeViewModel(ILogger<SoeViewModel>? logger) : this()
        {
            _logger = logger;
            CanAddField = true;
        }

        /// <summary>
        /// Used without a logger, every _logger call is skipped through the null-conditional.
        /// </summary>
        public SoeViewModel()
        {
            AllowPrinting = true;
        }

        /// <summary>
        /// A null selection leaves _oldLine at its last value.
        /// </summary>
        partial void OnSelectedFieldChanged(GLsoeRf? value)
        {
            if (value != null)
            {
                _oldLine = value.DisplaySeq;
            }
        }

        /// <summary>
        /// Returns false if any check fails, appending every problem instead of stopping at the
        /// first, so one row can report several. The checks are: a non-empty SOE code, and for each
        /// field row a DisplaySeq of at least 1, a RelField and a non-blank caption. A null soe
        /// counts as a missing SOE. Entries after the first are joined with commas.
        /// </summary>
        private bool ValidateRecord(GLSOE? soe)
        {
            var valid = true;
            _invalidFields = string.Empty;

            if (string.IsNullOrEmpty(soe?.SOE))
            {
                _invalidFields += "Soe is Missing";
                valid = false;
            }

            // Without a field table only the SOE code is checked.
            if (soe?.ReferenceTable != null)
            {
                foreach (var field in soe.ReferenceTable.Rows)
                {
                    if (field.DisplaySeq <= 0)
                    {
                        if (_invalidFields != "")
                        {
                            _invalidFields += $", field {field.RelField} has an invalid order ";
                        }
                        else
                        {
                            _invalidFields += $" field {field.RelField} has an invalid order ";
                        }

                        valid = false;
                    }

                    if (string.IsNullOrEmpty(field.RelField))
                    {
                        if (_invalidFields != "")
                        {
                            _invalidFields += $", no field specified for row {field.DisplaySeq} ";
                        }
                        else
                        {
                            _invalidFields += $" no field specified row {field.DisplaySeq} ";
                        }

                        valid = false;
                    }

                    // Trim makes a caption of only spaces count as missing.
                    if (string.IsNullOrEmpty(field.Caption?.Trim()))
                    {
                        if (_invalidFields != "")
                        {
                            _invalidFields += $", no caption specified for row {field.DisplaySeq} ";
                        }
                        else
                        {
                            _invalidFields += $" no caption specified row {field.DisplaySeq} ";
                        }

                        valid = false;
                    }
                }
            }

            return valid;
        }

        /// <summary>
        /// Moves the selected row from _oldLine to its new DisplaySeq, shifts every row in between
        /// by one and re-sorts the collection. Example: rows 1 to 5, row 4 set to 2: rows 2 and 3
        /// become 3 and 4, giving 1 to 5 again. Setting row 2 to 4 instead turns rows 3 and 4 into
        /// 2 and 3.
        /// </summary>
        public void ReorderRows()
        {
            // Without a selected field or a current SOE there is nothing to reorder.
            if (SelectedField == null || CurrentItem == null)
            {
                return;
            }

            var newline = SelectedField.DisplaySeq;
            // Numbers below 1 are refused and the previous value is restored. The row keeps its
            // status, so a new row is still inserted and its other edits are still saved.
            if (newline < 1)
            {
                SelectedField.DisplaySeq = _oldLine;
                WpfMessageBox.Show(WpfWindow, $" The soe field could not be reorder. Number has to be at least 1.",
                    "Invalid Entry", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // An unchanged number needs no shifting, and the busy indicator is never shown.
            if (newline == _oldLine)
            {
                return;
            }

            ShowBusy("reordering the fields");
            // Filters and column sorts are cleared so the grid then shows rows in the collection's
            // order, which the re-sort below sets.
            if (WpfWindow is SoeWindow soeWindow)
            {
                soeWindow.FieldsGrid.ClearFilters();
            }

            if (WpfWindow is SoeWindow soeWin)
            {
                soeWin.FieldsGrid.SortColumnDescriptions.Clear();
            }

            // Moving up: rows in the range from newline up to but not including _oldLine each go
            // one place down. The selected row is excluded by id, since its DisplaySeq already
            // equals newline.
            if (newline < _oldLine)
            {
                var referenceRecords = CurrentItem.ReferenceTable?.Rows
                    .Where(wh => wh.DisplaySeq >= newline && wh.DisplaySeq < _oldLine &&
                                 wh.GlsoeRfId != SelectedField.GlsoeRfId).ToWahooObservableCollection();

                // Null only when the SOE has no field table.
                if (referenceRecords == null)
                {
                    HideBusy();
                    return;
                }

                foreach (var ob in referenceRecords)
                {
                    ob.DisplaySeq += 1;
                }
            }
            else
            {
                // Moving down: rows above _oldLine up to and including newline each move up one
                // place.
                var referenceRecords = CurrentItem.ReferenceTable?.Rows
                    .Where(wh => wh.DisplaySeq <= newline && wh.DisplaySeq > _oldLine &&
                                 wh.GlsoeRfId != SelectedField.GlsoeRfId).ToWahooObservableCollection();

                if (referenceRecords == null)
                {
                    HideBusy();
                    return;
                }

                foreach (var ob in referenceRecords)
                {
                    ob.DisplaySeq -= 1;
                }
            }

            // The sorted copy is taken before Clear, then the same row objects are added back in
            // DisplaySeq order.
            if (CurrentItem.ReferenceTable != null)
            {
                var selectedFields = CurrentItem.ReferenceTable.Rows.OrderBy(ob => ob.DisplaySeq)
                    .ToWahooObservableCollection();
                CurrentItem.ReferenceTable.Rows.Clear();
                foreach (var ob in selectedFields)
                {
                    CurrentItem.ReferenceTable.Rows.Add(ob);
                }
            }

            // The grid view is refreshed so it shows the new order.
            if (WpfWindow is SoeWindow window)
            {
                window.FieldsGrid.View.Refresh();
            }

            HideBusy();
        }

        [RelayCommand]
        private void RunSoeJournalListReport()
        {
            if (CurrentItem != null)
            {
                ReportLoader.LoadReportAutomatically(187, null, "SpecificSOE=" + CurrentItem.SOE);
            }
        }

        [RelayCommand]
        private async Task DeleteFieldAsync(GLsoeRf? param)
        {
             if (CurrentItem?.ReferenceTable == null)
            {
                return;
            }

            try
            {
                if (UserCanDelete &&
                    await ShowDeleteConfirmationAsync(WpfWindow,
                        "Are you sure you want to delete the selected field?", "WelraBex",
                        MenuId.GeneralLedger))
                {
                    CurrentItem.ReferenceTable.DeleteRow(param);
                    SelectedField = null;
                }
            }
            catch (Exception exception)
            {
                HideBusy();
                _logger?.LogError(exception, "There was an issue with deleting the selected field.");
                WpfMessageBox.Show(WpfWindow,
                    message: "There was an issue with deleting the selected field. Please try again.",
                    caption: "Deletion Error",
                    button: MessageBoxButton.OK,
                    icon: MessageBoxImage.Error,
                    exception: exception);
            }
        }

        [RelayCommand]
        private void AddField()
        {
            try
            {
                if (!CanAddField)
                {
                    return;
                }

                if (CurrentItem?.ReferenceTable == null)
                {
                    return;
                }

                SelectedField = null;
                ShowBusy("Adding new field");
                var newRow = CurrentItem.ReferenceTable.NewRow(true);
                // The row takes the parent's SOE code, which the refresh uses to match field rows
                // to their SOE.
                newRow.SOE = CurrentItem.SOE;
                // The new row goes after the highest existing sequence, or gets 1 when the list
                // is empty.
                newRow.DisplaySeq = CurrentItem.ReferenceTable.Rows.Select(fd => fd.DisplaySeq).DefaultIfEmpty(0).Max() + 1;
                newRow.Required = false;
                // Selecting the new row runs the change hook, so _oldLine becomes the new row's
                // sequence; a later ReorderRows measures moves from there.
                SelectedField = newRow;
                newRow.RelField = string.Empty;
                if (SelectedField != null)
                {
                    // The grid is scrolled so the new row is visible.
                    if (WpfWindow is SoeWindow soeWindow)
                    {
                        soeWindow.FieldsGrid.ExpandAndScrollToRecord(SelectedField);
                    }
                }

                HideBusy(false);
            }
            catch (Exception exception)
            {
                HideBusy(false);
                _logger?.LogError(exception, "There was an issue with adding a new field.");
                WpfMessageBox.Show(WpfWindow,
                    message: "There was an issue with adding a new field. Please try again.",
                    caption: "Adding Error",
                    button: MessageBoxButton.OK,
                    icon: MessageBoxImage.Error,
                    exception: exception);
            }
        }

        /// <summary>
        /// Edits made only to field rows still count as pending changes: the record's own state is
        /// checked first, then its field table.
        /// </summary>
        public override bool CheckIfWahooRecordHasPendingChanges(WahooORM.WahooRecord? record)
        {
            if (base.CheckIfWahooRecordHasPendingChanges(record))
            {
                return true;
            }

            if (record is GLSOE sch && sch.ReferenceTable != null)
            {
                return sch.ReferenceTable.HasChanges();
            }

            return false;
        }

        public override Task OnCurrentItemChangedAsync(GLSOE oldValue, GLSOE newValue)
        {
            // With no new record, FieldList and _originalFieldList stay as they are.
            if (newValue != null)
            {
                // Names removed for the previous SOE are restored first, so each code starts from
                // the full list.
                FieldList.AddRange(_originalFieldList);
                _originalFieldList.Clear();
                CanAddField = true;

                // Codes are compared in upper case. AP, PR and INV drop FACode and block adding;
                // FA, ARP, ARI, EQU, PRB and PRD only block adding; any other code keeps the full
                // list and allows adding.
                switch (newValue.SOE.ToUpper())
                {
                    case "AP":
                    case "PR":
                    case "INV":
                        FieldList.Remove("FACode");
                        _originalFieldList.Add("FACode");
                        CanAddField = false;
                        break;
                    case "FA":
                    case "ARP":
                    case "ARI":
                    case "EQU":
                    case "PRB":
                    case "PRD":
                        CanAddField = false;
                        break;
                }

                // FA additionally drops three invoice and equipment columns, stored so the next
                // change restores them.
                if (newValue.SOE.Equals("FA", StringComparison.OrdinalIgnoreCase))
                {
                    FieldList.Remove("InvoiceNbr");
                    FieldList.Remove("InvoiceDate");
                    FieldList.Remove("EquNbr");
                    _originalFieldList.Add("InvoiceNbr");
                    _originalFieldList.Add("InvoiceDate");
                    _originalFieldList.Add("EquNbr");
                }

                // Restored names were appended at the end, so sorting puts the list back in
                // alphabetical order.
                FieldList.Sort();
            }

            // Custom toolbar buttons are enabled only while a record is current.
            if (CustomMaintToolbarButtons != null)
            {
                if (CurrentItem == null)
                {
                    foreach (var button in CustomMaintToolbarButtons)
                    {
                        button.Enabled = false;
                    }
                }
                else
                {
                    foreach (var button in CustomMaintToolbarButtons)
                    {
                        button.Enabled = true;
                    }
                }
            }

            return base.OnCurrentItemChangedAsync(oldValue, newValue);
        }

        /// <summary>
        /// Reloads all SOEs with their field rows and the list of field names, then reselects a
        /// record. The refresh is abandoned when the pending-changes check returns true. On any
        /// failure the window closes.
        /// </summary>
        public override async Task OnRefreshAsync(bool reload)
        {
            try
            {
                // The id is kept so the same record can be selected again after the rows are
                // replaced.
                var currentItemId = CurrentItem?.GLSOEId;

                if (await DoCheckIfWahooRecordHasPendingChanges(CurrentItem))
                {
                    return;
                }

                ShowBusy("Loading SOEs");

                await base.OnRefreshAsync(reload).ConfigureAwait(true);

                DataGridBeginUpdate();

                // Notifications stay off during the bulk load and are switched back on near the
                // end of the refresh.
                _soeTable.Rows.SuppressChangeNotifications = true;
                _soeRfTable.Rows.SuppressChangeNotifications = true;

                await _soeTable.PrepareWahooQueryAndReadResults(
                    "select * from GLSOE order by glsoeid").ConfigureAwait(true);
                await _soeRfTable.PrepareWahooQueryAndReadResults("select * from GLsoeRf").ConfigureAwait(true);

                // A null Required becomes false, and each row is marked Existing so loading does
                // not count as a change.
                foreach (var row in _soeRfTable.Rows)
                {
                    bool? isSetNullToFalse = row.Required == null ? row.Required = false : row.Required;

                    row.WahooModified = WahooRecordStatus.Existing;
                }

                // One connection is shared by all the per-SOE field tables created below.
                var conn = await StaticData.CreateWahooConnection();

                // Runs in parallel; the body writes only to the SOE it is given and reads the
                // already loaded field rows.
                _soeTable.Rows.AsParallel().ForAll(soe =>
                    {
                        soe.WahooModified = WahooRecordStatus.Existing;
                        soe.ReferenceTable = new WahooTable<GLsoeRf>(conn)
                        {
                            UserId = StaticData.GaltezaUserId
                        };
                        if (_soeRfTable.SqlResults != null)
                        {
                            // The shared query results are given with a query text naming this
                            // SOE's code, with single quotes doubled.
                            soe.ReferenceTable.BuildMapData(_soeRfTable.SqlResults,
                                $"select * from {nameof(_soeRfTable)} where soe='{soe.SOE?.Replace("'", "''")}'",
                                nameof(GLsoeRf));
                        }

                        // Rows match on SOE code ignoring case and are added in DisplaySeq order,
                        // which ReorderRows and AddField work from.
                        soe.ReferenceTable.Rows.AddRange(_soeRfTable.Rows
                            .Where(rdSeg => rdSeg.SOE.Equals(soe.SOE, StringComparison.OrdinalIgnoreCase))
                            .OrderBy(ob => ob.DisplaySeq));
                        // Marked Existing again after its field table is attached, so the setup is
                        // not a pending change.
                        soe.WahooModified = WahooRecordStatus.Existing;
                    }
                );


                // The query drops POSTDATE and POSTBY, and the filter below drops ids, account
                // columns and other excluded names. SOE and ACCT1 to ACCT8 are compared ignoring
                // case; the other names must match case exactly.
                FieldList.Clear();
                var fieldNames = new WahooTable<ColumnNames>(conn)
                {
                    UserId = StaticData.GaltezaUserId
                };
                fieldNames.Rows.SuppressChangeNotifications = true;
                await fieldNames.PrepareWahooQueryAndReadResults(
                    @"SELECT COLUMN_NAME as ColumnName FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = 'GLTrans' AND UPPER(COLUMN_NAME) NOT IN ('POSTDATE', 'POSTBY')");
                foreach (var item in fieldNames.Rows)
                {
                    if (!string.IsNullOrEmpty(item.ColumnName) &&
                        !item.ColumnName.Equals("SOE", StringComparison.OrdinalIgnoreCase) &&
                        !item.ColumnName.Equals("TransactionId") && !item.ColumnName.Equals("ReferenceId") &&
                        !item.ColumnName.Equals("TimecardTransId") && !item.ColumnName.Equals("DocumentLink") &&
                        !item.ColumnName.Equals("JrnlNbr") &&
                        !item.ColumnName.Equals("ACCT1", StringComparison.OrdinalIgnoreCase) &&
                        !item.ColumnName.Equals("ACCT2", StringComparison.OrdinalIgnoreCase) &&
                        !item.ColumnName.Equals("ACCT3", StringComparison.OrdinalIgnoreCase) &&
                        !item.ColumnName.Equals("ACCT4", StringComparison.OrdinalIgnoreCase) &&
                        !item.ColumnName.Equals("ACCT5", StringComparison.OrdinalIgnoreCase) &&
                        !item.ColumnName.Equals("ACCT6", StringComparison.OrdinalIgnoreCase) &&
                        !item.ColumnName.Equals("ACCT7", StringComparison.OrdinalIgnoreCase) &&
                        !item.ColumnName.Equals("ACCT8", StringComparison.OrdinalIgnoreCase) &&
                        !item.ColumnName.Equals("AcctId") && !item.ColumnName.Equals("EmpId") &&
                        !item.ColumnName.Equals("EquId") && !item.ColumnName.Equals("InvId") &&
                        !item.ColumnName.Equals("InvId2") && !item.ColumnName.Equals("VendorId") &&
                        !item.ColumnName.Equals("FAId") && !item.ColumnName.Equals("JobId") &&
                        !item.ColumnName.Equals("POId") && !item.ColumnName.Equals("NullField") &&
                        !item.ColumnName.Equals("Amount") && !item.ColumnName.Equals("CheckCleared"))
                    {
                        FieldList.Add(item.ColumnName);
                    }
                }

                // The grid is bound to the loaded rows inside the begin/end update pair.
                GridItemsSource = _soeTable.Rows;
                DataGridEndUpdate();

                // A passed code picks the record once; otherwise the earlier id is looked up, and
                // if it is not found, null is passed to SetCurrentItem.
                if (!string.IsNullOrEmpty(_codeParam))
                {
                    SetCurrentItemFromDelphiStringParameter(_soeTable, _codeParam, "SOE");
                    _codeParam = null;
                }
                else
                {
                    await SetCurrentItem(_soeTable.Rows.FirstOrDefault(fd => fd.GLSOEId == currentItemId));
                }

                fieldNames.Rows.SuppressChangeNotifications = false;
                _soeTable.Rows.SuppressChangeNotifications = false;
                _soeRfTable.Rows.SuppressChangeNotifications = false;
                OnPropertyChanged(nameof(CanDeleteItem));

                HideBusy(false);
            }
            catch (Exception exception)
            {
                // The state returns to Search; IsLoadedCompleted is set before the window is
                // closed.
                State = DatabaseAction.Search;
                HideBusy();
                _logger?.LogError(exception, "Error Loading SOEs.");
                WpfMessageBox.Show(WpfWindow,
                    message: " Error Loading SOEs. " + Environment.NewLine +
                             "  Unable to continue. Form will close.",
                    caption: "Load Error",
                    button: MessageBoxButton.OK,
                    icon: MessageBoxImage.Error,
                    exception: exception);

                IsLoadedCompleted = true;
                WpfWindow.Close();
            }
        }

        /// <summary>
        /// Re-reads one SOE and its field rows from the database. New records are skipped, since
        /// nothing has been stored for them yet.
        /// </summary>
        public override async Task OnReloadRecordAsync(GLSOE? soe)
        {
            if (soe == null || soe.IsNewRecord())
            {
                return;
            }
        
            try
            {

                ShowBusy("Refreshing Record");

                await _soeTable.RefreshRow(soe, "select * from GLSOE");

                // A field table is created when the record has none.
                soe.ReferenceTable ??= new WahooTable<GLsoeRf>();
                await soe.ReferenceTable.PrepareWahooQueryAndReadResults($"select * from {nameof(GLsoeRf)} where Soe='{soe.SOE?.Replace("'", "''")}'");
                foreach (var field in soe.ReferenceTable.Rows)
                {
                    // As in the refresh, a null Required becomes false and each row is marked
                    // Existing.
                    bool? isSetNullToFalse = field.Required == null ? field.Required = false : field.Required;

                    field.WahooModified = WahooRecordStatus.Existing;
                }

                soe.WahooModified = WahooRecordStatus.Existing;
                await base.OnReloadRecordAsync(soe).ConfigureAwait(true);
            }
            catch (WahooReadIndexNotFoundException)
            {
                if (soe.ReferenceTable != null)
                {
                    await soe.ReferenceTable.DeleteRecords();
                }

                _soeTable.Rows.Remove(soe);
            }
            catch (Exception exception)
            {
                State = DatabaseAction.Search;
                _logger?.LogError(exception, "Cannot refresh the current record because it was not found.");
                WpfMessageBox.Show(WpfWindow,
                    message: "Cannot refresh the current record because it was not found.",
                    caption: "Refresh Error",
                    button: MessageBoxButton.OK,
                    icon: MessageBoxImage.Error,
                    exception: exception);
            }
            finally
            {
                // The busy indicator is hidden on every path, including both catches.
                HideBusy();
            }
        }

        /// <summary>
        /// Returns false for a null record, failed validation, duplicate fields or an exception;
        /// nothing is written before all checks pass.
        /// </summary>
        public override async Task<bool> OnSaveChangesAsync(GLSOE? param, bool showSuccessMessage, bool stayOnRecord)
        {
            if (param == null)
            {
                return false;
            }
            try
            {
                if (!ValidateRecord(param))
                {
                    HideBusy(false);
                    WpfMessageBox.Show(WpfWindow,
                        "There is incorrect data in the current SOE. Please resolve the following problems: " +
                        _invalidFields + ".", "WelraBex", MessageBoxButton.OK,
                        MessageBoxImage.Error);
                    return false;
                }

                // Applies any changed sequence on the selected field before duplicates are checked
                // and rows are saved.
                ReorderRows();

                if (param.ReferenceTable != null)
                {
                    var duplicatedFields = string.Empty;
                    // Each distinct RelField is counted across all rows with a case-sensitive
                    // comparison. Example: fields A, B, A report " A".
                    foreach (var field in param.ReferenceTable.Rows.DistinctBy(ds => ds.RelField).ToList())
                    {
                        if (param.ReferenceTable.Rows.Count(fd => fd.RelField.Equals(field.RelField)) > 1)
                        {
                            duplicatedFields += " " + field.RelField;
                        }
                    }

                    if (!string.IsNullOrEmpty(duplicatedFields))
                    {
                        HideBusy();
                        WpfMessageBox.Show(WpfWindow,
                            $" The following field(s) are in the list more than once:{duplicatedFields}. {Environment.NewLine} Make sure you only use each field once.",
                            "Field(s) Already Exists", MessageBoxButton.OK, MessageBoxImage.Error);
                        return false;
                    }
                }

                ShowBusy("Saving Record");
                DataGridBeginUpdate();

                // The parent row is written before its field rows.
                await _soeTable.UpdateAsync(param).ConfigureAwait(true);

                if (param.ReferenceTable != null)
                {
                    await param.ReferenceTable.UpdateAsync().ConfigureAwait(true);
                    // Written rows are marked Existing so they no longer count as pending changes.
                    foreach (var item in param.ReferenceTable.Rows)
                    {
                        item.WahooModified = WahooRecordStatus.Existing;
                    }
                }

                // Reloading reads back what was stored, including the field rows.
                await OnReloadRecordAsync(param);
                DataGridEndUpdate();

                DataGridEndUpdate();

                // Only when asked is the saved record made current again.
                if (stayOnRecord)
                {
                    await SetCurrentItem(param);
                }

                if (showSuccessMessage)
                {
                    await ShowSaveConfirmationAsync(WpfWindow,
                        "The changes to the SOE has been saved successfully.",
                        "Changes saved successfully", MenuId.GeneralLedger);
                }

                HideBusy(true);
                return true;
            }
            catch (Exception exception)
            {
                State = DatabaseAction.Search;
                HideBusy();
                _logger?.LogError(exception, " Error saving the SOE.");
                WpfMessageBox.Show(WpfWindow,
                    message: " There was an issue saving the SOE.",
                    caption: "Save Error",
                    button: MessageBoxButton.OK,
                    icon: MessageBoxImage.Error,
                    exception: exception);

                return false;
            }
        }

        /// <summary>
        /// Entry point for the window: stores the passed value as text, starts in Search state,
        /// loads rights, configures both tables and refreshes. The refresh consumes the stored
        /// code, and the search window is then brought to the front. On any failure the window
        /// closes.
        /// </summary>
        public override async Task OnLoadedAsync(object? passed)
        {
            try
            {
                ShowBusy("Loading Funds");
                await base.OnLoadedAsync(passed);

                if (passed != null)
                {
                    _codeParam = passed.ToString();
                }

                State = DatabaseAction.Search;

                RefreshUserSecurityRights(MenuId.GeneralLedger);

                WahooTableConfiguration(_soeTable);
                WahooTableConfiguration(_soeRfTable);

                await OnRefreshAsync(false);
                SearchWindowOnTop();


                HideBusy(true);
            }
            catch (Exception exception)
            {
                HideBusy();
                _logger?.LogError(exception, "Unable to load Source of Entry.");
                WpfMessageBox.Show(WpfWindow,
                    message: "Unable to load Source of Entry.",
                    caption: "Load Error",
                    button: MessageBoxButton.OK,
                    icon: MessageBoxImage.Error,
                    exception: exception);

                IsLoadedCompleted = true;
                WpfWindow.Close();
            }
        }
    }
}
