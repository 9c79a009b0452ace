/*
 * Moves imported timecard entries into the item tables in one run over an admin connection,
 * started only after the user confirms a prompt. ConvertTimecardsAsync disables triggers on
 * TimeCardItem and Tci_Attachment, inserts TimeCardItem rows from TimeCardEntry, fills their
 * reference data in SQL, fills work-order entries row by row through WahooTable, adds equipment
 * and inventory attachments, and then re-enables the triggers. The inserts skip rows already
 * present, matched by ConvertedId or by an identical attachment, so a rerun adds only what is
 * missing. OnLoadedAsync sets the explanatory DisplayText and refreshes security rights, and the
 * window closes once the command returns, whatever the outcome.
 */
using CogUiFramework.CogUiBase.CogWindow;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Galteza.Data.Common;
using Galteza.Data.Tables;
using WelraBex.Common;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Animation;
using WahooORM;
using CogUiFramework.CogUiBase.WpfMessageBox;

namespace WelraBex.Modules.Tools
{
    public partial class ConvertTimecardViewModel : GaltezaBaseViewModel
    {
        /// <summary>
        /// Source-generated observable property DisplayText, set once in OnLoadedAsync.
        /// </summary>
        [ObservableProperty]
        string _displayText;

        /// <summary>
        /// Generated MainProgressDescription, set after the item insert and then extended with the
        /// attachment counts, e.g. "Converted 120 timecards, 40 Equipment Records, 15 Inventory
        /// Records".
        /// </summary>
        [ObservableProperty]
        string _mainProgressDescription;

        /// <summary>
        /// Stays null when the parameterless constructor is used, which is why every log call is
        /// null-conditional.
        /// </summary>
        readonly ILogger<ConvertTimecardViewModel> _logger;

        /// <summary>
        /// Chains to the parameterless constructor before storing the logger.
        /// </summary>
        public ConvertTimecardViewModel(ILogger<ConvertTimecardViewModel> logger)
            : this()
        {
            _logger = logger;
        }

        public ConvertTimecardViewModel()
        {
        }

        /// <summary>
        /// RelayCommand generates ConvertTimecardsCommand from this method.
        /// </summary>
        [RelayCommand]
        public async Task ConvertTimecardsAsync()
        {
            // Nothing is converted unless the user picks OK, and any other choice falls straight
            // through to closing the window.
            if (WpfMessageBox.Show(
                    this.WpfWindow,
                    "Confirm you are the only user in WelraBex." + Environment.NewLine + Environment.NewLine +
                    "Once you start this action, please do not exit WelraBex." + Environment.NewLine + Environment.NewLine + 
                    "Click OK to start or Cancel to exit.",
                    "Timecard Conversion",
                    MessageBoxButton.OKCancel,
                    MessageBoxImage.Warning
                ) == MessageBoxResult.OK)
            {
                // Declared outside the try so the catch block can tell whether a connection exists
                // before trying to re-enable triggers.
                DirectSqlCalls wahooAdminConnection = null;
                try
                {
                    this.ShowBusy("Converting Timecard Entries");

                    var connString = StaticData.GetConnectionString(true);
                    wahooAdminConnection = new DirectSqlCalls(connString);

                    // Triggers stay off for the whole run and are switched back on at the end,
                    // or in the error handler if an exception occurs.
                    await wahooAdminConnection.ExecuteNonQueryAsync("DISABLE TRIGGER ALL ON TimeCardItem");
                    await wahooAdminConnection.ExecuteNonQueryAsync("DISABLE TRIGGER ALL ON Tci_Attachment");

                    // Creates one TimeCardItem for each imported TimeCardEntry (ImportedDate not
                    // null) that no item references through ConvertedId yet. Left joins keep
                    // entries whose employee, pay type, importer or approver cannot be matched,
                    // and COALESCE stores 0 for those instead. The pay type comes from
                    // non-negative PR GL transactions whose ImageID equals the entry ID. The
                    // affected-row count returned is the number of items created.
                    int convertedCount = await wahooAdminConnection.ExecuteNonQueryAsync(
                        "INSERT INTO TimeCardItem (EntryType, EmpId, PayTypeId, EffDate, ImportedDate, ApprovedDate, Hours, Notes, ImportedBy, ApprovedBy, Rejected, CompTime, ExtraRate, ConvertedId)" +
                        " SELECT tce.EntryType, COALESCE(prf.PrFileId, 0), COALESCE(prgltyp.PRTypesId, 0), tc.EffDate, tce.ImportedDate, tce.ApprovedDate, tce.Acc_Hours, tce.Notes, COALESCE(usr.UserId, 0), COALESCE(appprf.PrFileId, 0), COALESCE(tce.Rejected, 0), tce.Acc_CompTime, tce.Acc_ExtraRate, tce.TimeCardEntryID" +
                        " FROM TimeCardEntry AS tce" +
                        " LEFT JOIN TimeCard AS tc ON tce.TimeCardID = tc.TimeCardID" +
                        " LEFT JOIN PrFile AS prf ON tc.EmpNbr = prf.EmpNbr" +
                        " LEFT JOIN Users AS usr ON usr.UserName = tce.ImportedBy" +
                        " LEFT JOIN PrFile AS appprf ON appprf.EmpNbr = tce.ApprovedBy" +
                        " LEFT JOIN (SELECT glt.ImageID AS ImgId, prt.PRTypesId" +
                               " FROM GLTrans AS glt" +
                               " LEFT JOIN PRTypes AS prt ON glt.HrsType = prt.PRCode" +
                               " WHERE glt.SOE = 'PR' AND glt.SOEType = 'PR' AND glt.qty >= 0 AND glt.ImageID IS NOT NULL AND glt.ImageID <> 0) AS prgltyp" +
                            " ON tce.TimeCardEntryID = prgltyp.ImgId" +
                        " WHERE ImportedDate IS NOT NULL" +
                        " AND NOT EXISTS (SELECT ConvertedId FROM TimeCardItem WHERE ConvertedId = tce.TimeCardEntryID)");
                    this.MainProgressDescription = $"Converted {convertedCount} timecards";

                    this.ShowBusy("Validating Timecard Item Data");
                    // Fills RefData1 by EntryType for items that still lack it. Type 1 casts the
                    // entry data to int, and types 3, 4 and 5 look up the equipment, pay type or
                    // inventory ID whose code matches the entry data, with Acc_EntryData taking
                    // precedence over Emp_EntryData. Other types get NULL from the CASE, which
                    // leaves type 2 items for the work-order pass below.
                    await wahooAdminConnection.ExecuteNonQueryAsync(
                        "UPDATE TimeCardItem SET RefData1 = (CASE tci.EntryType" +
                          " WHEN 1 THEN CAST(COALESCE(tce.Acc_EntryData, tce.Emp_EntryData, '0') AS int)" +
                          " WHEN 3 THEN (SELECT equ.EquipmenId FROM Equipmen AS equ LEFT JOIN TimeCardEntry AS tce ON equ.Code = COALESCE(tce.Acc_EntryData, tce.Emp_EntryData) WHERE tce.TimeCardEntryID = tci.ConvertedId)" +
                          " WHEN 4 THEN (SELECT prt.PRTypesId FROM PRTypes AS prt LEFT JOIN TimeCardEntry AS tce ON prt.PRCode = COALESCE(tce.Acc_EntryData, tce.Emp_EntryData) WHERE tce.TimeCardEntryID = tci.ConvertedId)" +
                          " WHEN 5 THEN (SELECT inv.InventorId FROM Inventor AS inv LEFT JOIN TimeCardEntry AS tce ON inv.Code = COALESCE(tce.Acc_EntryData, tce.Emp_EntryData) WHERE tce.TimeCardEntryID = tci.ConvertedId)" +
                          " END)" +
                      " FROM TimeCardItem AS tci" +
                      " LEFT JOIN TimeCardEntry AS tce ON tci.ConvertedId = tce.TimeCardEntryID" +
                      " WHERE RefData1 IS NULL");

                    this.ShowBusy("Validating Personal Timecards");
                    // Copies the looked-up pay type into type 4 converted items whose GL-based pay
                    // type was not found and was stored as 0 by the insert, so this step has to
                    // run after the RefData1 update.
                    await wahooAdminConnection.ExecuteNonQueryAsync(
                        "UPDATE TimeCardItem SET PayTypeId = RefData1 WHERE EntryType=4 AND PayTypeId=0 AND ConvertedId IS NOT NULL");

                    //Do A few extra bits that are difficult to do in SQL:
                    //1. PW Work Orders.
                    this.ShowBusy("Converting Timecard Work Orders");
                    // Loads every imported type 2 entry into memory so work-order numbers can be
                    // matched to the items below.
                    WahooTable<TimeCardEntry> tce = new();
                    WahooTableConfiguration(tce);

                    WahooTable<TimeCardItem> tci = new();
                    WahooTableConfiguration(tci);

                    // Set before the reads so that loading many rows raises no per-row change
                    // notifications.
                    tce.Rows.SuppressChangeNotifications = true;
                    tci.Rows.SuppressChangeNotifications = true;

                    await tce.PrepareWahooQueryAndReadResults(
                        "SELECT * FROM TimeCardEntry WHERE ImportedDate IS NOT NULL AND EntryType=2");

                    // Only converted type 2 items without RefData1 are selected, so a rerun skips
                    // items that already have a work order.
                    await tci.PrepareWahooQueryAndReadResults(
                        $"SELECT * FROM TimeCardItem WHERE ConvertedId IS NOT NULL AND EntryType=2 AND RefData1 IS NULL");

                    // Each item costs a linear search over the entry rows and one UpdateAsync
                    // round trip, and an item whose entry is not found stays unchanged.
                    foreach (TimeCardItem tciRec in tci.Rows)
                    {
                        var tceRec = tce.Rows.FirstOrDefault(fd => fd.TimeCardEntryID == tciRec.ConvertedId);
                        if (tceRec != null)
                        {
                            tciRec.RefData1 = tceRec.WorkOrderNbr;
                            tciRec.RefData2 = tceRec.WorkOrderLine;
                            await tci.UpdateAsync(tciRec);
                        }
                    }

                    this.ShowBusy("Converting Timecard Equipment Attachments");
                    // Adds a RefType 1 attachment for each TCEEquipment row whose code resolves to
                    // equipment, valued at Acc_Hours, then Emp_Hours, then 0. Inner joins drop
                    // rows with unknown codes or unconverted entries, and NOT EXISTS skips an
                    // attachment already present with the same item, equipment and value.
                    convertedCount = await wahooAdminConnection.ExecuteNonQueryAsync(
                        $"INSERT INTO Tci_Attachment (TimeCardItemId, RefDataId, RefType, Value, Imported) SELECT tci.TimeCardItemId, equ.EquipmenId, 1, COALESCE(Acc_Hours, Emp_Hours, 0), 1" +
                        " FROM TCEEquipment AS tcee" +
                        " INNER JOIN Equipmen AS equ ON tcee.EquCode = equ.Code" +
                        " INNER JOIN TimeCardItem AS tci ON tci.ConvertedId = tcee.TimeCardEntryID" +
                        " WHERE NOT EXISTS (SELECT Tci_AttachmentId FROM Tci_Attachment WHERE RefDataId = equ.EquipmenId AND Value = COALESCE(Acc_Hours, Emp_Hours, 0) AND tci.TimeCardItemId = TimeCardItemId)");
                    this.MainProgressDescription += $", {convertedCount} Equipment Records";


                    this.ShowBusy("Converting Timecard Inventory Attachments");
                    // Same pattern as the equipment insert, using RefType 2, inventory codes and
                    // the quantity columns.
                    convertedCount = await wahooAdminConnection.ExecuteNonQueryAsync(
                        $"INSERT INTO Tci_Attachment (TimeCardItemId, RefDataId, RefType, Value, Imported) SELECT tci.TimeCardItemId, inv.InventorId, 2, COALESCE(Acc_Quantity, Emp_Quantity, 0), 1" +
                        " FROM TCEInventory AS tcei" +
                        " INNER JOIN Inventor AS inv ON tcei.InvCode = inv.Code" +
                        " INNER JOIN TimeCardItem AS tci ON tci.ConvertedId = tcei.TimeCardEntryID" +
                        " WHERE NOT EXISTS (SELECT Tci_AttachmentId FROM Tci_Attachment WHERE RefDataId = inv.InventorId AND Value = COALESCE(Acc_Quantity, Emp_Quantity, 0) AND tci.TimeCardItemId = TimeCardItemId)");
                    this.MainProgressDescription += $", {convertedCount} Inventory Records";

                    // Triggers come back on only after every insert and update above has finished.
                    await wahooAdminConnection.ExecuteNonQueryAsync("ENABLE TRIGGER ALL ON TimeCardItem");
                    await wahooAdminConnection.ExecuteNonQueryAsync("ENABLE TRIGGER ALL ON Tci_Attachment");

                    wahooAdminConnection.CloseConnections();

                    this.HideBusy(true);
                    
                    WpfMessageBox.Show(this.WpfWindow,
                        "The imported timecards have been successfully converted to MyWork timecards.", 
                        "Completed",
                        MessageBoxButton.OK, MessageBoxImage.Information);
                }
                catch (Exception ex)
                {
                    // If the failure came after the connection was created, the triggers are
                    // re-enabled whichever step failed. An error during that re-enable is only
                    // logged, so the original exception is still reported below.
                    if (wahooAdminConnection != null)
                    {
                        try
                        {
                            await wahooAdminConnection.ExecuteNonQueryAsync("ENABLE TRIGGER ALL ON TimeCardItem");
                            await wahooAdminConnection.ExecuteNonQueryAsync("ENABLE TRIGGER ALL ON Tci_Attachment");
                        }
                        catch (Exception enableEx)
                        {
                            _logger?.LogError(enableEx, "Unable to re-enable triggers after the timecard conversion error.");
                        }
                    }

                    this.HideBusy(true);
                    _logger?.LogError(ex, "An error occurred when converting the imported timecards to MyWork timecards.");
                    WpfMessageBox.Show(this.WpfWindow, 
                        "An error occurred when converting the imported timecards to MyWork timecards. Please try again.", 
                        "Timecard Conversion Failed",
                        MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, ex: ex);
                }
            }
            // Reached after success, cancellation or a handled failure, so the window closes in
            // every case.
            this.WpfWindow.Close();
        }

        /// <summary>
        /// Any failure in the base load or the rights refresh is logged and shown to the user
        /// rather than rethrown.
        /// </summary>
        public override async Task OnLoadedAsync(object passed)
        {
            try
            {
                await base.OnLoadedAsync(passed);

                // Refreshes the user's rights for the convert-timecards menu entry.
                this.RefreshUserSecurityRights(MenuId.mnuConvertTimecards);

                this.DisplayText = "This tool will convert the imported GALTEZA Works timecards to the MyWork timecards. Please make sure you are the only person using WelraBex. It is important that nobody else can be using WelraBex while this tool is running. This tool may take a very long time to complete. Once you start, there is no cancelling or stopping this conversion.";
            }
            catch (Exception loadex)
            {
                this._logger?.LogError(loadex, "Unable to load Convert Timecards.");
                WpfMessageBox.Show(this.WpfWindow, 
                    "Unable to load Convert Timecards.", "Load Error", 
                    MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, 
                    MessageBoxOptions.None, ex: loadex);
            }
        }
    }
}
