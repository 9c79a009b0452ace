/*
 * Shows and manages the document links for one business area, such as customers, vendors,
 * employees or assets, where the area is picked by a menu id passed in when the window loads.
 * OnLoadedAsync must run first: it opens the connection, gives it and the user id to every table,
 * stores the permissions, loads the links, and only then sets the category list and the document
 * manager. RefreshTablesAsync builds the link list by reading the area's links and reference
 * records, then fills each row's user name, reference code, name and delete flag in memory. The
 * commands open the record picker, the attached-documents dialog, the document viewer and the
 * properties dialog, and delete links; each dialog command reloads the list after its dialog
 * closes.
 */
using System.Collections.ObjectModel;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using NAPS2.Scan;
using CogUiFramework.CogUiBase.CogWindow;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CogUiFramework.Services;
using Galteza.Data.Tables;
using WahooORM;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.CustomData;
using Galteza.Data.Enums;
using Syncfusion.UI.Xaml.Grid;

namespace CogDocumentManager.Modules;

public partial class ManageLinksViewModel : CogBaseWindowViewModel
{
    /// <summary>
    /// Stays null until the end of OnLoadedAsync; OpenDocumentAsync and DeleteDocumentLinkAsync
    /// return at once while it is null.
    /// </summary>
    private IDocumentManager _fileManager;
    /// <summary>
    /// Cast to MenuId in every switch to choose the area's queries, grid columns, codes and
    /// categories; set once from the load arguments.
    /// </summary>
    private int _menuItemId;
    [ObservableProperty] private string _windowTitle = string.Empty;
    [ObservableProperty] private bool _isGeneralLedger;
    [ObservableProperty] private int? _selectedNewReferenceId;
    [ObservableProperty] private string _menuItemName;
    [ObservableProperty] private string _referenceSelectionText;
    [ObservableProperty] private string _refCodeTitle = "Ref Code";
    /// <summary>
    /// Used by ShowPropertiesDialogAsync as the fallback link when it is called without an
    /// argument.
    /// </summary>
    [ObservableProperty] private DocumentLinkForDisplay _selectedDocumentLink;
    /// <summary>
    /// Replaced with an area-specific list in OnLoadedAsync and handed to the properties dialog, so
    /// it decides which categories that dialog offers.
    /// </summary>
    [ObservableProperty] private ObservableCollection<DocumentCategoryTypes> _categoryList = new();
    /// <summary>
    /// Rows hold the area's links plus display-only fields (user name, reference code and name,
    /// CanDelete) filled by RefreshTablesAsync; deletes and edits are written back through
    /// UpdateAsync.
    /// </summary>
    public WahooTable<DocumentLinkForDisplay> DocumentLinkTable { get; } = new();

    /// <summary>
    /// Replaced in OnLoadedAsync by the connection from StaticData, which every table field and the
    /// temporary link table in DeleteDocumentLinkAsync then share.
    /// </summary>
    private ISqlInterfaceCalls _wahooConnection = new DirectSqlCalls(string.Empty);
    /// <summary>
    /// Maps each link's LinkedBy id to a user name during refresh.
    /// </summary>
    private readonly WahooTable<Users> _userTable = new();
    private readonly WahooTable<VendFile> _vendorTable = new();
    private readonly WahooTable<PrFile> _employeeTable = new();
    private readonly WahooTable<Inventor> _inventoryTable = new();
    private readonly WahooTable<FixedAss> _fixedAssetsTable = new();
    private readonly WahooTable<Equipmen> _equipmentTable = new();
    private readonly WahooTable<Customers> _customerTable = new();
    /// <summary>
    /// Holds Id, Code and Name rows aliased from whichever area table is current, so the same
    /// lookup code serves every area.
    /// </summary>
    private readonly WahooTable<Reference> _referenceTable = new();
    /// <summary>
    /// Used both for the owner and date check before a file is removed and as the table given to
    /// the document manager.
    /// </summary>
    private readonly WahooTable<DocumentFile> _documentFileTable = new();

    /// <summary>
    /// Typed as object because the picked row's type depends on the area;
    /// OpenAttachedDocumentsWindowAsync matches it against the area's row type.
    /// </summary>
    [ObservableProperty] private object _selectedReference;
    /// <summary>
    /// Both flags come from the load arguments, are forwarded to the attached-documents dialog and
    /// widen the delete rule used for links and files.
    /// </summary>
    [ObservableProperty] bool _userCanEdit;
    [ObservableProperty] bool _userCanDelete;
    [RelayCommand]
    private async Task AddNewAsync()
    {
        try
        {
            // The selection window comes from the IoC container; if none of that type is returned,
            // the command ends without a message.
            if (App.GetIoC().GetService(typeof(SelectReferenceWindow)) is not SelectReferenceWindow win)
            {
                return;
            }
            var selectReferenceDataGrid = win.SelectReferenceDataGrid;
            // Columns are cleared first so the area's own columns are added to an empty grid.
            selectReferenceDataGrid.Columns.Clear();
            switch ((MenuId)_menuItemId)
            {
                case MenuId.Customers:
                    ReferenceSelectionText = "Double click a customer or select a customer and click Manage Documents to attach a new document.";
                    // The per-area table is read and its rows become the grid's source; the query
                    // loads just the key, code and name columns shown.
                    await _customerTable.PrepareWahooQueryAndReadResults("SELECT CustomerID, CustomerCode, CustomerName FROM Customers ORDER BY CustomerCode");
                    selectReferenceDataGrid.ItemsSource = _customerTable.Rows;
                    selectReferenceDataGrid.Columns.Add(new GridTextColumn {HeaderText = "Code", MappingName = nameof(Customers.CustomerCode)});
                    selectReferenceDataGrid.Columns.Add(new GridTextColumn
                    {
                        HeaderText = "Name",
                        MappingName = nameof(Customers.CustomerName),
                        ColumnSizer = GridLengthUnitType.AutoWithLastColumnFill
                    });
                    break;
                case MenuId.Equipment:
                    ReferenceSelectionText = "Double click an equipment item or select an equipment item and click Manage Documents to attach a new document.";
                    await _equipmentTable.PrepareWahooQueryAndReadResults("SELECT EquipmenId, Code, Name FROM Equipmen ORDER BY Code");
                    selectReferenceDataGrid.ItemsSource = _equipmentTable.Rows;
                    selectReferenceDataGrid.Columns.Add(new GridTextColumn { HeaderText = "Code", MappingName = "Code" });
                    selectReferenceDataGrid.Columns.Add(new GridTextColumn
                    {
                        HeaderText = "Name",
                        MappingName = nameof(Equipmen.Name),
                        ColumnSizer = GridLengthUnitType.AutoWithLastColumnFill
                    });
                    break;
                case MenuId.FixedAssets:
                    ReferenceSelectionText = "Double click a fixed asset or select a fixed asset and click Manage Documents to attach a new document.";
                    await _fixedAssetsTable.PrepareWahooQueryAndReadResults("SELECT FixedAssId, Code, Name1 FROM FixedAss ORDER BY Code");
                    selectReferenceDataGrid.ItemsSource = _fixedAssetsTable.Rows;
                    selectReferenceDataGrid.Columns.Add(new GridTextColumn { HeaderText = "Code", MappingName = "Code" });
                    selectReferenceDataGrid.Columns.Add(new GridTextColumn
                    {
                        HeaderText = "Name",
                        MappingName = nameof(FixedAss.Name1),
                        ColumnSizer = GridLengthUnitType.AutoWithLastColumnFill
                    });
                    break;
                case MenuId.HumanResources:
                    ReferenceSelectionText = "Double click an employee or select an employee and click Manage Documents to attach a new document.";
                    // Employee numbers are trimmed, left-padded with zeros and cut to the last 12
                    // characters so they sort by value: "7" becomes "000000000007" and "12"
                    // becomes "000000000012", so 7 sorts before 12, where plain text order would
                    // put "12" first.
                    await _employeeTable.PrepareWahooQueryAndReadResults("SELECT PrFileId, EmpNbr, LastName, FirstName FROM PrFile ORDER BY RIGHT('000000000000' + LTRIM(RTRIM(EmpNbr)), 12)");
                    selectReferenceDataGrid.ItemsSource = _employeeTable.Rows;
                    selectReferenceDataGrid.Columns.Add(new GridTextColumn { HeaderText = "Emp Nbr", MappingName = nameof(PrFile.EmpNbr) });
                    selectReferenceDataGrid.Columns.Add(new GridTextColumn
                    {
                        HeaderText = "Last Name",
                        MappingName = nameof(PrFile.LastName),
                        ColumnSizer = GridLengthUnitType.Star
                    });
                    selectReferenceDataGrid.Columns.Add(new GridTextColumn
                    {
                        HeaderText = "First Name",
                        MappingName = nameof(PrFile.FirstName),
                        ColumnSizer = GridLengthUnitType.Star
                    });
                    break;
                case MenuId.Inventory:
                    ReferenceSelectionText = "Double click an inventory item or select an inventory item and click Manage Documents to attach a new document.";
                    await _inventoryTable.PrepareWahooQueryAndReadResults("SELECT InventorId, Code, Name FROM Inventor ORDER BY Code");
                    selectReferenceDataGrid.ItemsSource = _inventoryTable.Rows;
                    selectReferenceDataGrid.Columns.Add(new GridTextColumn { HeaderText = "Code", MappingName = "Code" });
                    selectReferenceDataGrid.Columns.Add(new GridTextColumn
                    {
                        HeaderText = "Name",
                        MappingName = nameof(Inventor.Name),
                        ColumnSizer = GridLengthUnitType.AutoWithLastColumnFill
                    });
                    break;
                case MenuId.Payables:
                    ReferenceSelectionText = "Double click a vendor or select a vendor and click Manage Documents to attach a new document.";
                    await _vendorTable.PrepareWahooQueryAndReadResults("SELECT VendFileId, VndCode, VndName FROM VendFile ORDER BY VndCode");
                    selectReferenceDataGrid.ItemsSource = _vendorTable.Rows;
                    selectReferenceDataGrid.Columns.Add(new GridTextColumn {HeaderText = "Code", MappingName = nameof(VendFile.VndCode)});
                    selectReferenceDataGrid.Columns.Add(new GridTextColumn
                    {
                        HeaderText = "Name",
                        MappingName = nameof(VendFile.VndName),
                        ColumnSizer = GridLengthUnitType.AutoWithLastColumnFill
                    });
                    break;
                case MenuId.Payroll:
                    ReferenceSelectionText = "Double click an employee or select an employee and click Manage Documents to attach a new document.";
                    // Payroll uses the same query, columns and table as Human Resources; only the
                    // prompt text is shared too.
                    await _employeeTable.PrepareWahooQueryAndReadResults("SELECT PrFileId, EmpNbr, LastName, FirstName FROM PrFile ORDER BY RIGHT('000000000000' + LTRIM(RTRIM(EmpNbr)), 12)");
                    selectReferenceDataGrid.ItemsSource = _employeeTable.Rows;
                    selectReferenceDataGrid.Columns.Add(new GridTextColumn { HeaderText = "Emp Nbr", MappingName = nameof(PrFile.EmpNbr) });
                    selectReferenceDataGrid.Columns.Add(new GridTextColumn
                    {
                        HeaderText = "Last Name",
                        MappingName = nameof(PrFile.LastName),
                        ColumnSizer = GridLengthUnitType.Star
                    });
                    selectReferenceDataGrid.Columns.Add(new GridTextColumn
                    {
                        HeaderText = "First Name",
                        MappingName = nameof(PrFile.FirstName),
                        ColumnSizer = GridLengthUnitType.Star
                    });
                    break;
            }
            // Asks the grid to measure itself again after its columns and source changed.
            selectReferenceDataGrid.InvalidateMeasure();
            // Tag and DataContext point at this view model, so the selection window's bindings and
            // commands work on this instance's SelectedReference, ReferenceSelectionText and
            // commands.
            win.Tag = this;
            win.DataContext = this;
            win.Owner = WpfWindow;
            win.IsChildWindow = true;
            win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            win.SaveWindowPosition = false;
            win.ShowMinimizeButton = false;
            // ShowDialog blocks until the window closes; the grid is disposed only after that.
            win.ShowDialog();
            win.SelectReferenceDataGrid.Dispose();
        }
        catch (Exception ex)
        {
            WpfMessageBox.Show(WpfWindow, "There was an issue opening the reference selection window. Please try again.", "Load Error", exception: ex);
        }
    }
    [RelayCommand]
    public async Task SaveEditsAsync()
    {
        try
        {
            // Writes all pending row changes in the link table in one call; a failure is shown to
            // the user and not rethrown.
            await DocumentLinkTable.UpdateAsync();
        }
        catch (Exception ex)
        {
            WpfMessageBox.Show(WpfWindow, "There was an issue saving changes. Please try again.", "Save Error", exception: ex);
        }
    }
    [RelayCommand]
    public async Task OpenAttachedDocumentsWindowAsync(Window win)
    {
        // With nothing picked the command returns without closing the selection window.
        if (SelectedReference == null)
        {
            return;
        }
        // If the picked row is not the area's expected type, Soe, RefType1 and RefInt1 keep their
        // defaults and the dialog still opens with only the permission flags set.
        var argsToPass = new DocumentDataForIpc();
        switch ((MenuId)_menuItemId)
        {
            case MenuId.Customers:
                if (SelectedReference is Customers customer)
                {
                    // Soe is the area code written on the new link, and RefType1 with RefInt1 name
                    // the record; customers get "AR" here, one of the four codes
                    // RefreshTablesAsync reads for customers.
                    argsToPass.Soe = "AR";
                    argsToPass.RefType1 = (byte)DocumentRefTypes.Customer;
                    argsToPass.RefInt1 = customer.CustomerID;
                }
                break;
            case MenuId.Equipment:
                if (SelectedReference is Equipmen equipment)
                {
                    argsToPass.Soe = "EQU";
                    argsToPass.RefType1 = (byte)DocumentRefTypes.Equipment;
                    argsToPass.RefInt1 = equipment.EquipmenId;
                }
                break;
            case MenuId.FixedAssets:
                if (SelectedReference is FixedAss asset)
                {
                    argsToPass.Soe = "FA";
                    argsToPass.RefType1 = (byte)DocumentRefTypes.FixedAsset;
                    argsToPass.RefInt1 = asset.FixedAssId;
                }
                break;
            // Human Resources and Payroll both take a PrFile row but differ in Soe ("HR" or "PR")
            // and RefType1 (Employee or Payroll), so a file linked in one area does not show in
            // the other.
            case MenuId.HumanResources:
                if (SelectedReference is PrFile employee)
                {
                    argsToPass.Soe = "HR";
                    argsToPass.RefType1 = (byte)DocumentRefTypes.Employee;
                    argsToPass.RefInt1 = employee.PrFileId;
                }
                break;
            case MenuId.Inventory:
                if (SelectedReference is Inventor inventory)
                {
                    argsToPass.Soe = "INV";
                    argsToPass.RefType1 = (byte)DocumentRefTypes.Inventory;
                    argsToPass.RefInt1 = inventory.InventorId;
                }
                break;
            case MenuId.Payables:
                if (SelectedReference is VendFile vendor)
                {
                    argsToPass.Soe = "AP";
                    argsToPass.RefType1 = (byte)DocumentRefTypes.Vendor;
                    argsToPass.RefInt1 = vendor.VendFileId;
                }
                break;
            case MenuId.Payroll:
                if (SelectedReference is PrFile payrollEmployee)
                {
                    argsToPass.Soe = "PR";
                    argsToPass.RefType1 = (byte)DocumentRefTypes.Payroll;
                    argsToPass.RefInt1 = payrollEmployee.PrFileId;
                }
                break;
        }
        // Permissions are copied after the switch, so they are passed even when no reference
        // fields were set.
        argsToPass.UserCanEdit = UserCanEdit;
        argsToPass.UserCanDelete = UserCanDelete;
        try
        {
            // The selection window passed as the command parameter is closed before the
            // attached-documents dialog opens over the main window; the list is reloaded after
            // that dialog returns so new links appear.
            win.Close();
            GaltezaWindowService.CogShowDialog<AttachedDocumentsWindow>(WpfWindow, argsToPass);
            await RefreshTablesAsync();
        }
        catch (Exception ex)
        {
            WpfMessageBox.Show(WpfWindow, "There was an issue adding additional documents. Please try again.", "Add PDF Error", exception: ex);
        }
    }

    [RelayCommand]
    public async Task OpenDocumentAsync(DocumentLinkForDisplay doc)
    {
        // Both the document manager and a row are needed; a click before loading ends or on no row
        // does nothing.
        if (_fileManager == null || doc == null)
        {
            return;
        }
        // The busy indicator is cleared in the finally block, so it goes away whether the viewer
        // opens or fails.
        ShowBusy("Loading Document");
        try
        {
            await _fileManager.DisplayPdfAsync(doc.DocumentFileId);
        }
        catch (Exception ex)
        {
            WpfMessageBox.Show(WpfWindow, "There was an issue opening the document for viewing. Please try again.", "Open PDF Error", exception: ex);
        }
        finally
        {
            HideBusy(true);
        }
    }

    [RelayCommand]
    public async Task DeleteDocumentLinkAsync(DocumentLinkForDisplay selected)
    {
        if (_fileManager == null || selected == null)
        {
            return;
        }
        // The file id is read before the row is deleted, since the later checks need it.
        var docFileId = selected.DocumentFileId;
        ShowBusy("Deleting Document Link");
        try
        {
            // DeleteRow changes only the in-memory table; UpdateAsync persists the delete before
            // the search for other links runs.
            DocumentLinkTable.DeleteRow(selected);
            await DocumentLinkTable.UpdateAsync();
            // The link row is deleted and saved first, then all stored links, in every area, are
            // searched for another link to the same file. The file-removal prompt appears only
            // when none is found.
            var remainingLinks = new WahooTable<DocumentLinks> { PortalInterfaceCalls = _wahooConnection, UserId = StaticData.GaltezaUserId };
            await remainingLinks.PrepareWahooQueryAndReadResults($"SELECT * FROM {nameof(DocumentLinks)} WHERE DocumentFileId={docFileId}");
            if (remainingLinks.Rows.FirstOrDefault() == null)
            {
                // Only the owner and entry date columns of the file are read, which is all the
                // permission check needs.
                await _documentFileTable.PrepareWahooQueryAndReadResults($"SELECT DocumentFileId, EnteredBy, EntryDate FROM {nameof(DocumentFile)} WHERE DocumentFileId={docFileId}");
                if (_documentFileTable.Rows.FirstOrDefault() is { } file)
                {
                    // Since && binds tighter than ||, the rule is: UserCanDelete, or the current
                    // user entered the file and EntryDate is at or after midnight seven days
                    // before today. A file entered at any hour seven days ago passes; one entered
                    // eight days ago does not.
                    if (UserCanDelete || file.EnteredBy == StaticData.GaltezaUserId && file.EntryDate >= DateTime.Today.AddDays(-7))
                    {
                        // Only a Yes answer removes the file; any other answer leaves the file
                        // stored with no links. Unlike the error messages, this prompt is shown
                        // without an owner window.
                        if (WpfMessageBox.Show("You have deleted the last link to the document. Would you like to also remove this document from the document manager?", "Delete Document", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                        {
                            ShowBusy("Deleting Document File");
                            await _fileManager.DeleteDocumentManagerFileAsync(docFileId);
                            // A second busy message was shown for the file removal; the finally
                            // block below still calls HideBusy(true) on every path.
                            HideBusy();
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Any failure, including one after the link delete was already saved, ends here with
            // the same message.
            WpfMessageBox.Show(WpfWindow, "There was an issue deleting the document link. Please refresh data and try again.", "Delete Error", exception: ex);
        }
        finally
        {
            HideBusy(true);
        }
    }

    [RelayCommand]
    public async Task ShowPropertiesDialogAsync(DocumentLinkForDisplay selected = null)
    {
        // The parameter is optional; without one, the grid's current selection is used, and with
        // neither the command does nothing.
        if (selected == null) {
            selected = SelectedDocumentLink;
        }
        if (selected == null)
        {
            return;
        }

        try
        {
            // The link and the area's category list go to the dialog together; the list is
            // reloaded after it closes so edited properties show.
            var argsToPass = new DocPropertyPassedInfo(selected, CategoryList);
            GaltezaWindowService.CogShowDialog<DocPropertiesWindow>(WpfWindow, argsToPass);
            await RefreshTablesAsync();
        }
        catch (Exception ex)
        {
            WpfMessageBox.Show(WpfWindow, "There was an issue showing the properties for the selected document. Please try again.", "Document Properties Window Error", exception: ex);
        }
    }

    [RelayCommand]
    public async Task RefreshTablesAsync()
    {
        try
        {
            // User names are read again on each refresh, so names of users added since the last
            // load are found.
            await _userTable.PrepareWahooQueryAndReadResults("SELECT UserId, UserName FROM Users");
            var sqlStr = string.Empty;
            // The record type whose ids are looked up in the reference table; it stays null when
            // no case sets it, and then the reference code and name on rows are left as read.
            DocumentRefTypes? docRefTypeWithCode = null;
            switch ((MenuId)_menuItemId)
            {
                case MenuId.Customers:
                    MenuItemName = "Customers";
                    // Each area's query aliases its columns to Id, Code and Name so the Reference
                    // rows have one shape for the lookup below.
                    await _referenceTable.PrepareWahooQueryAndReadResults("SELECT CustomerID AS Id, CustomerCode AS Code, CustomerName AS Name FROM Customers");
                    // Customers read links with any of four Soe codes (ARI, ARP, AR, CRJ), while
                    // most areas read one. The LEFT JOIN keeps links whose file row is missing,
                    // leaving EnteredBy, EntryDate and Description null.
                    sqlStr = $"SELECT DL.*, DF.EnteredBy, DF.EntryDate, DF.[Description] FROM {nameof(DocumentLinks)} AS DL " +
                             $"LEFT JOIN {nameof(DocumentFile)} AS DF ON DL.DocumentFileId = DF.DocumentFileId " +
                             "WHERE DL.Soe='ARI' OR DL.Soe='ARP' OR DL.Soe='AR' OR DL.Soe='CRJ'";
                    docRefTypeWithCode = DocumentRefTypes.Customer;
                    break;
                case MenuId.Equipment:
                    MenuItemName = "Equipment";
                    await _referenceTable.PrepareWahooQueryAndReadResults("SELECT EquipmenId AS Id, Code AS Code, ISNULL(Name, '') AS Name FROM Equipmen");
                    sqlStr = $"SELECT DL.*, DF.EnteredBy, DF.EntryDate, DF.[Description] FROM {nameof(DocumentLinks)} AS DL " +
                             $"LEFT JOIN {nameof(DocumentFile)} AS DF ON DL.DocumentFileId = DF.DocumentFileId WHERE DL.Soe='EQU'";
                    docRefTypeWithCode = DocumentRefTypes.Equipment;
                    break;
                case MenuId.FixedAssets:
                    MenuItemName = "Fixed Assets";
                    await _referenceTable.PrepareWahooQueryAndReadResults("SELECT FixedAssId AS Id, Code AS Code, ISNULL(Name1, '') AS Name FROM FixedAss");
                    // Fixed assets read links under two Soe codes, FA and FA1.
                    sqlStr = $"SELECT DL.*, DF.EnteredBy, DF.EntryDate, DF.[Description] FROM {nameof(DocumentLinks)} AS DL " +
                             $"LEFT JOIN {nameof(DocumentFile)} AS DF ON DL.DocumentFileId = DF.DocumentFileId WHERE DL.Soe='FA' OR DL.Soe='FA1'";
                    docRefTypeWithCode = DocumentRefTypes.FixedAsset;
                    break;
                case MenuId.GeneralLedger:
                    MenuItemName = "General Ledger";
                    // General Ledger loads no links: it shows a message, marks loading as done and
                    // closes the window. The return only leaves this method; OnLoadedAsync then
                    // runs its remaining steps.
                    IsGeneralLedger = true;
                    WpfMessageBox.Show(WpfWindow, "Document Management for General Ledger is coming soon.", "Coming Soon");
                    IsLoadedCompleted = true;
                    WpfWindow.Close();
                    return;
                case MenuId.HumanResources:
                    MenuItemName = "Human Resources";
                    // Names are built as "Last, First" with trailing spaces trimmed, so LastName
                    // "ABC  " and FirstName "XY " give "ABC, XY".
                    await _referenceTable.PrepareWahooQueryAndReadResults("SELECT PrFileId AS Id, EmpNbr AS Code, CONCAT(RTRIM(LastName), ', ', RTRIM(FirstName)) AS Name FROM PrFile");
                    // Human Resources picks links by RefType1 equal to Employee rather than by
                    // Soe, so only links whose first reference is an employee are read.
                    sqlStr = $"SELECT DL.*, DF.EnteredBy, DF.EntryDate, DF.[Description] FROM {nameof(DocumentLinks)} AS DL " +
                             $"LEFT JOIN {nameof(DocumentFile)} AS DF ON DL.DocumentFileId = DF.DocumentFileId " +
                            $"WHERE DL.RefType1={(byte)DocumentRefTypes.Employee}";
                    docRefTypeWithCode = DocumentRefTypes.Employee;
                    break;
                case MenuId.Inventory:
                    MenuItemName = "Inventory";
                    await _referenceTable.PrepareWahooQueryAndReadResults("SELECT InventorId AS Id, Code AS Code, ISNULL(Name, '') AS Name FROM Inventor");
                    sqlStr = $"SELECT DL.*, DF.EnteredBy, DF.EntryDate, DF.[Description] FROM {nameof(DocumentLinks)} AS DL " +
                             $"LEFT JOIN {nameof(DocumentFile)} AS DF ON DL.DocumentFileId = DF.DocumentFileId WHERE DL.Soe='INV'";
                    docRefTypeWithCode = DocumentRefTypes.Inventory;
                    break;
                case MenuId.Payables:
                    MenuItemName = "Payables";
                    await _referenceTable.PrepareWahooQueryAndReadResults("SELECT VendFileId AS Id, VndCode AS Code, ISNULL(VndName, '') AS Name FROM VendFile");
                    sqlStr = $"SELECT DL.*, DF.EnteredBy, DF.EntryDate, DF.[Description] FROM {nameof(DocumentLinks)} AS DL " +
                             $"LEFT JOIN {nameof(DocumentFile)} AS DF ON DL.DocumentFileId = DF.DocumentFileId WHERE DL.Soe='AP'";
                    docRefTypeWithCode = DocumentRefTypes.Vendor;
                    break;
                case MenuId.Payroll:
                    MenuItemName = "Payroll";
                    await _referenceTable.PrepareWahooQueryAndReadResults("SELECT PrFileId AS Id, EmpNbr AS Code, CONCAT(RTRIM(LastName), ', ', RTRIM(FirstName)) AS Name FROM PrFile");
                    sqlStr = $"SELECT DL.*, DF.EnteredBy, DF.EntryDate, DF.[Description] FROM {nameof(DocumentLinks)} AS DL " +
                             $"LEFT JOIN {nameof(DocumentFile)} AS DF ON DL.DocumentFileId = DF.DocumentFileId " +
                             "WHERE DL.Soe='PR'";
                    docRefTypeWithCode = DocumentRefTypes.Payroll;
                    break;
            }
            // Change notifications are off while the rows are read and their display fields
            // filled, so the grid is not told about each row on its own; they are turned back on
            // after the loop.
            DocumentLinkTable.Rows.SuppressChangeNotifications = true;
            await DocumentLinkTable.PrepareWahooQueryAndReadResults(sqlStr, nameof(DocumentLinks));
            foreach (var link in DocumentLinkTable.Rows)
            {
                // A link can be deleted by a user with delete rights, or by the user who made it
                // when LinkDate is at or after midnight seven days before today; this is the same
                // window used for file removal, but on LinkedBy and LinkDate.
                link.CanDelete = UserCanDelete || (link.LinkedBy == StaticData.GaltezaUserId && link.LinkDate >= DateTime.Today.AddDays(-7));
                // UserName is null when LinkedBy matches no user row.
                link.UserName = _userTable.Rows.FirstOrDefault(fd => fd.UserId == link.LinkedBy)?.UserName;
                if (docRefTypeWithCode != null)
                {
                    // The first reference slot is checked before the second: in Payables, a link
                    // whose RefType1 is another type but whose RefType2 is Vendor shows the vendor
                    // found by RefInt2.
                    if (link.RefType1 == (int)docRefTypeWithCode) {
                        var reference = _referenceTable.Rows.FirstOrDefault(fd => fd.Id == link.RefInt1);
                        link.ReferenceCode = reference?.Code;
                        link.ReferenceName = reference?.Name;
                    } else if (link.RefType2 == (int)docRefTypeWithCode) {
                        var reference = _referenceTable.Rows.FirstOrDefault(fd => fd.Id == link.RefInt2);
                        link.ReferenceCode = reference?.Code;
                        link.ReferenceName = reference?.Name;
                    } else
                    {
                        // When neither slot holds the area's type, code and name are set to empty
                        // strings rather than left null.
                        link.ReferenceCode = string.Empty;
                        link.ReferenceName = string.Empty;
                    }
                }
            }
            DocumentLinkTable.Rows.SuppressChangeNotifications = false;
        }
        catch (Exception ex)
        {
            WpfMessageBox.Show(WpfWindow, "There was an issue loading document information. Please try again.", "Load Error", exception: ex);
        }
    }
    public override async Task OnLoadedAsync(object passed)
    {
        try
        {
            // Anything other than the expected argument type closes the window before any data is
            // read.
            if (passed is not DocumentDataForIpc argsIn)
            {
                WpfWindow.Close();
                return;
            }
            ShowBusy("Loading Document Links");
            // The menu id arrives in RefInt1 of the arguments; a null there becomes 0.
            _menuItemId = argsIn.RefInt1 ?? 0;
            UserCanEdit = argsIn.UserCanEdit;
            UserCanDelete = argsIn.UserCanDelete;
            // The connection must exist before any query, so it is created and handed to every
            // table, along with the user id, before the first refresh.
            _wahooConnection = await StaticData.CreateWahooConnection();
            DocumentLinkTable.PortalInterfaceCalls = _wahooConnection;
            _userTable.PortalInterfaceCalls = _wahooConnection;
            _vendorTable.PortalInterfaceCalls = _wahooConnection;
            _employeeTable.PortalInterfaceCalls = _wahooConnection;
            _inventoryTable.PortalInterfaceCalls = _wahooConnection;
            _fixedAssetsTable.PortalInterfaceCalls = _wahooConnection;
            _equipmentTable.PortalInterfaceCalls = _wahooConnection;
            _customerTable.PortalInterfaceCalls = _wahooConnection;
            _referenceTable.PortalInterfaceCalls = _wahooConnection;
            _documentFileTable.PortalInterfaceCalls = _wahooConnection;
            DocumentLinkTable.UserId = StaticData.GaltezaUserId;
            _userTable.UserId = StaticData.GaltezaUserId;
            _vendorTable.UserId = StaticData.GaltezaUserId;
            _employeeTable.UserId = StaticData.GaltezaUserId;
            _inventoryTable.UserId = StaticData.GaltezaUserId;
            _fixedAssetsTable.UserId = StaticData.GaltezaUserId;
            _equipmentTable.UserId = StaticData.GaltezaUserId;
            _customerTable.UserId = StaticData.GaltezaUserId;
            _referenceTable.UserId = StaticData.GaltezaUserId;
            _documentFileTable.UserId = StaticData.GaltezaUserId;
            // The refresh runs before the switch below and sets MenuItemName, which the window
            // title uses at the end of loading.
            await RefreshTablesAsync();
            switch ((MenuId)_menuItemId)
            {
                case MenuId.Customers:
                    CategoryList = new ObservableCollection<DocumentCategoryTypes>
                    {
                        DocumentCategoryTypes.Invoice,
                        DocumentCategoryTypes.Receipt,
                        DocumentCategoryTypes.CarryForwardTotals,
                        DocumentCategoryTypes.Other
                    };
                    RefCodeTitle = "Cust Code";
                    break;
                case MenuId.Equipment:
                    CategoryList = new ObservableCollection<DocumentCategoryTypes>
                    {
                        DocumentCategoryTypes.Operation,
                        DocumentCategoryTypes.OwnershipLease,
                        DocumentCategoryTypes.CarryForwardTotals,
                        DocumentCategoryTypes.InsurancePolicy,
                        DocumentCategoryTypes.Other
                    };
                    RefCodeTitle = "Equ Code";
                    break;
                case MenuId.FixedAssets:
                    CategoryList = new ObservableCollection<DocumentCategoryTypes>
                    {
                        DocumentCategoryTypes.Appraisal,
                        DocumentCategoryTypes.OwnershipLease,
                        DocumentCategoryTypes.CarryForwardTotals,
                        DocumentCategoryTypes.InsurancePolicy,
                        DocumentCategoryTypes.Other
                    };
                    RefCodeTitle = "FA Code";
                    break;
                case MenuId.HumanResources:
                    CategoryList = new ObservableCollection<DocumentCategoryTypes>
                    {
                        DocumentCategoryTypes.Employee,
                        DocumentCategoryTypes.Application,
                        DocumentCategoryTypes.Assessments,
                        DocumentCategoryTypes.BackgroundCheck,
                        DocumentCategoryTypes.Certification,
                        DocumentCategoryTypes.Contract,
                        DocumentCategoryTypes.Termination,
                        DocumentCategoryTypes.Other
                    };
                    RefCodeTitle = "Emp Nbr";
                    break;
                case MenuId.Inventory:
                    CategoryList = new ObservableCollection<DocumentCategoryTypes>
                    {
                        DocumentCategoryTypes.Operation,
                        DocumentCategoryTypes.OwnershipLease,
                        DocumentCategoryTypes.CarryForwardTotals,
                        DocumentCategoryTypes.Other
                    };
                    RefCodeTitle = "Inv Code";
                    break;
                case MenuId.Payables:
                    CategoryList = new ObservableCollection<DocumentCategoryTypes>
                    {
                        DocumentCategoryTypes.Invoice,
                        DocumentCategoryTypes.Receipt,
                        DocumentCategoryTypes.Statement,
                        DocumentCategoryTypes.Appraisal,
                        DocumentCategoryTypes.Quote,
                        DocumentCategoryTypes.PurchaseOrder,
                        DocumentCategoryTypes.Other
                    };
                    RefCodeTitle = "Vend Code";
                    break;
                case MenuId.Payroll:
                    CategoryList = new ObservableCollection<DocumentCategoryTypes>
                    {
                        DocumentCategoryTypes.Employee,
                        DocumentCategoryTypes.Application,
                        DocumentCategoryTypes.TaxForm,
                        DocumentCategoryTypes.FinancialStatement,
                        DocumentCategoryTypes.Assessments,
                        DocumentCategoryTypes.BackgroundCheck,
                        DocumentCategoryTypes.Certification,
                        DocumentCategoryTypes.Contract,
                        DocumentCategoryTypes.Termination,
                        DocumentCategoryTypes.Other
                    };
                    RefCodeTitle = "Emp Nbr";
                    break;
            }
            // The document manager is created last, from the document file table, so opening and
            // deleting stay inactive until loading succeeds.
            _fileManager = IDocumentManager.GetDocumentManager(_documentFileTable);
            WindowTitle = MenuItemName + " Documents";
            HideBusy();
        }
        catch (Exception ex)
        {
            // A failure anywhere in loading shows this message and leaves the window open.
            WpfMessageBox.Show(WpfWindow, "Unable to load documents.", "Load Error", exception: ex);
        }
    }
}
