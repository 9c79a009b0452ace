/*
 * Backs a WPF screen that lists active employees and shows or edits each one's time card
 * permissions over payroll types, templates, inventory and equipment. Each employee carries four
 * table-level Tc_Permit rows (types 100 to 104) plus item-level rows whose RefTableType is 0, 1, 2
 * or 4 and whose RefDataId names one item. OnLoadedAsync fills the lookup tables in _tcRepoData,
 * reads the table-level rows and builds GaltezaEmpList, creating any table-level row that is
 * missing. Modify and View both reload the selected employee's rows into EmpRefList and build a
 * four-root tree. Modify lists every item as modifiable; View shows the full list minus listed
 * rows when the employee's matching All flag is set, and otherwise only the listed rows. InModify
 * and InView drive the Can properties that enable the commands, and save, cancel and selection
 * change all clear the tree.
 */
using CogUiFramework.CogUiBase;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.Extensions;
using Galteza.Data.Tables;
using WelraBex.Common;
using SharedCode;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using WahooORM;
using CommunityToolkit.Mvvm.ComponentModel;
using WelraBex.Common.Image;

namespace WelraBex.Modules.Payroll;

public partial class TimeCardPermissionsViewModel : GaltezaBaseViewModel
{
    /// <summary>
    /// Stays null when the parameterless constructor is used, so every log call goes through the
    /// null-conditional operator.
    /// </summary>
    private readonly ILogger<TimeCardPermissionsViewModel>? _logger;

    #region Fields

    /// <summary>
    /// The four icons are static, so they are created once for the type and shared by every tree
    /// node that shows them.
    /// </summary>
    private static readonly BitmapImage TemplateIcon = new(new Uri("pack://Application:,,,/Assets/Payables/APMenu.png"));
    private static readonly BitmapImage PayTypeIcon = new(new Uri("pack://Application:,,,/Assets/Payroll/PRMenu.png"));
    private static readonly BitmapImage InventoryIcon = new(new Uri("pack://Application:,,,/Assets/Inventory/InvMenu.png"));
    private static readonly BitmapImage EquipmentIcon = new(new Uri("pack://Application:,,,/Assets/Equipment/EquMenu.png"));
    /// <summary>
    /// Holds the lookup tables shown in the permission tree.
    /// </summary>
    private readonly TcRepositoryData _tcRepoData = new();

    /// <summary>
    /// Rebuilt by SetTableReferences with one entry per active employee, in the order the employee
    /// rows were sorted in OnLoadedAsync.
    /// </summary>
    public WahooORM.SynchronizedObservableCollection<GaltezaMyListItems> GaltezaEmpList { get; } = new();

    /// <summary>
    /// Filled by Modify and View with four roots in a fixed order: payroll types, templates,
    /// inventory, equipment; emptied by save, cancel and any change of SelectedEmployee.
    /// </summary>
    [ObservableProperty] private SynchronizedObservableCollection<PermissionsTreeNode> galtezaPermissionsTv = new();
    /// <summary>
    /// A change here re-raises HasSelection, CanModify, CanView and CanSave, and the generated
    /// OnSelectedEmployeeChanged hook clears the tree.
    /// </summary>
    [ObservableProperty][NotifyPropertyChangedFor(nameof(HasSelection))][NotifyPropertyChangedFor(nameof(CanModify))][NotifyPropertyChangedFor(nameof(CanView))][NotifyPropertyChangedFor(nameof(CanSave))] private GaltezaMyListItems? selectedEmployee;
    /// <summary>
    /// Zero means nothing has been copied; CanPaste turns on as soon as
    /// CopyEmployeePermissionsAsync stores a nonzero id.
    /// </summary>
    [ObservableProperty][NotifyPropertyChangedFor(nameof(CanPaste))][NotifyPropertyChangedFor(nameof(CanSave))] private int copiedEmployeeId;
    [ObservableProperty] private string copyEmpnbr = string.Empty;
    private string? copiedEmployeeName;
    /// <summary>
    /// The getter adds a fixed prefix to the stored name, so after copying an employee shown as X
    /// it reads "Paste Permissions From X"; before any copy it reads the prefix with nothing after
    /// it.
    /// </summary>
    public string CopiedEmployeeName
    {
        get => "Paste Permissions From " + this.copiedEmployeeName;
        // SetProperty raises the change for this property, so a bound menu caption picks up the
        // new text.
        set => SetProperty(ref copiedEmployeeName, value);
    }
    [ObservableProperty] private SelectionModes currentSelectionMode;

    [ObservableProperty] private bool showEquipmentView;
    [ObservableProperty] private bool showInventoryView;
    /// <summary>
    /// Entering or leaving modify mode re-evaluates CanModify, CanCancel, CanCopy and CanView.
    /// </summary>
    [ObservableProperty][NotifyPropertyChangedFor(nameof(CanModify))][NotifyPropertyChangedFor(nameof(CanCancel))][NotifyPropertyChangedFor(nameof(CanCopy))][NotifyPropertyChangedFor(nameof(CanView))] private bool inModify;
    /// <summary>
    /// Entering or leaving view mode re-evaluates CanModify, CanCancel, CanCopy and CanSave;
    /// CanView is not re-raised here because it does not read InView.
    /// </summary>
    [ObservableProperty][NotifyPropertyChangedFor(nameof(CanModify))][NotifyPropertyChangedFor(nameof(CanCancel))][NotifyPropertyChangedFor(nameof(CanCopy))][NotifyPropertyChangedFor(nameof(CanSave))] private bool inView;
    /// <summary>
    /// Set only through UpdatePermissionBoxTitle, which picks the text from the two mode flags.
    /// </summary>
    [ObservableProperty] private string permissionBoxTitle = string.Empty;

    #endregion

    #region Properties

    /// <summary>
    /// Worked cases: with an employee selected and InModify true, CanModify, CanCopy and CanView
    /// are false while CanSave and CanCancel are true; with InView true instead, CanSave, CanModify
    /// and CanCopy are false while CanView and CanCancel stay true.
    /// </summary>
    public bool HasSelection => this.SelectedEmployee is not null;
    public bool CanCancel => InModify || InView;
    public bool CanSave => !this.InView && HasSelection;
    public bool CanCopy => !this.InModify && !this.InView;
    public bool CanModify => !this.InModify && !this.InView && HasSelection;
    /// <summary>
    /// Depends only on InModify, so View stays available while a view is already shown and can be
    /// run again to rebuild it.
    /// </summary>
    public bool CanView => !this.InModify && HasSelection;
    /// <summary>
    /// Paste needs only a copied id; PasteEmployeePermissionsAsync itself refuses to paste onto the
    /// same employee.
    /// </summary>
    public bool CanPaste => this.CopiedEmployeeId != 0;

    #endregion


    /// <summary>
    /// Ties to the types in the _tc_Permit Database
    /// These are the types of permissions tables and that given permission is trying to grant
    /// For example, 0 for Equipment means that right in the Tc_Permit db is granting a permission to that equipment item
    /// </summary>
    private enum ReferenceTableTypes
    {
        /// <summary>
        /// Item-level types are 0, 1, 2 and 4; each table-level member below equals its item-level
        /// value plus 100, for example Equipment 0 and EquipmentTableLvl 100.
        /// </summary>
        Equipment = 0,
        Inventory = 1,
        PayTypes = 2,
        Templates = 4,
        /// <summary>
        /// Rows with these values hold one per-table setting for an employee, and the Equipment,
        /// Inventory, PayTypes and Templates properties of each list entry point at them.
        /// </summary>
        EquipmentTableLvl = 100,
        InventoryTableLvl = 101,
        PayTypesTableLvl = 102,
        TemplatesTableLvl = 104
    }

    /// <summary>
    /// Leaves _logger null, so errors are still shown in message boxes but are not logged.
    /// </summary>
    public TimeCardPermissionsViewModel()
    {
    }

    /// <summary>
    /// Chains to the parameterless constructor and then keeps the logger for the error paths.
    /// </summary>
    public TimeCardPermissionsViewModel(ILogger<TimeCardPermissionsViewModel> logger) : this()
    {
        _logger = logger;
    }

    /// <summary>
    /// Runs in three stages: a transaction that replaces stored item-level rows for every table
    /// whose table-level row changed, a plain write of EmpRefList while in modify mode, and then
    /// leaving modify mode with a completion message.
    /// </summary>
    [RelayCommand]
    private async Task SavePermissionsAsync()
    {
        // Collects the item-level type codes of changed tables as a comma-terminated list, for
        // example "0,4," when Equipment and Templates changed.
        string updateVals = string.Empty;
        if (this.SelectedEmployee is not null)
        {
            // a changed table level setting replaces the stored permissions of that table
            if (this.SelectedEmployee.Equipment is not null && this.SelectedEmployee.Equipment.WahooModified.HasFlag(WahooRecordStatus.RowModified)) 
            {
                // The code added is the item-level type, not the table-level 100-range value, so
                // the later delete removes that table's item rows and keeps the table-level row
                // itself.
                updateVals += "0,";
                // Passes the table-level row itself, so UpdatePermissionList finds that row in
                // EmpRefList, or creates one, and copies its RefDataId.
                this.UpdatePermissionList(this.SelectedEmployee.Equipment);
            }
            if (this.SelectedEmployee.Inventory is not null && this.SelectedEmployee.Inventory.WahooModified.HasFlag(WahooRecordStatus.RowModified))
            {
                updateVals += "1,";
                this.UpdatePermissionList(this.SelectedEmployee.Inventory);
            }
            if (this.SelectedEmployee.PayTypes is not null && this.SelectedEmployee.PayTypes.WahooModified.HasFlag(WahooRecordStatus.RowModified))
            {
                updateVals += "2,";
                this.UpdatePermissionList(this.SelectedEmployee.PayTypes);
            }
            if (this.SelectedEmployee.Templates is not null && this.SelectedEmployee.Templates.WahooModified.HasFlag(WahooRecordStatus.RowModified))
            {
                updateVals += "4,";
                this.UpdatePermissionList(this.SelectedEmployee.Templates);
            }
        }

        // An empty list means no table-level row changed, so no transaction is opened and only the
        // later stages run.
        if (!string.IsNullOrEmpty(updateVals))
        {
            int transactionId = 0;
            try
            {
                // Every path out of this block calls HideBusy, either at its end or in the catch.
                this.ShowBusy("Saving Employee Permissions");
                // The range drops the trailing comma, so "0,4," becomes "0,4" for the IN list.
                string realValues = updateVals[..^1];
                // SelectedEmployee cannot be null here because updateVals stays empty when nothing
                // is selected.
                string dbQuery = $"Delete from Tc_Permit where EmployeeId = {this.SelectedEmployee.EmpId} and RefTableType in ({realValues})";
                // Calling with 0 returns the transaction id that the delete, the update and the
                // commit below all share.
                transactionId = await this.SelectedEmployee.EmpRefList.PortalInterfaceCalls.TransactionMaintAsync(0);
                await this.SelectedEmployee.EmpRefList.PortalInterfaceCalls.ExecuteNonQueryAsync(dbQuery, transactionId);
                // Runs after the delete and in the same transaction, so rows written now are not
                // removed by the delete that precedes them.
                await this.SelectedEmployee.EmpRefList.UpdateAsync(transactionId);
                await this.SelectedEmployee.EmpRefList.PortalInterfaceCalls.TransactionMaintAsync(transactionId, TransactionActionEnum.Commit);

                // All four rows are marked saved, not only the changed ones, so
                // ListView_BeforeEmployeeSelectionChangeAsync finds no pending table-level change
                // afterwards.
                if (this.SelectedEmployee.Equipment is not null)
                {
                    this.SelectedEmployee.Equipment.WahooModified = WahooRecordStatus.RowSaved;
                }
                if (this.SelectedEmployee.Inventory is not null)
                {
                    this.SelectedEmployee.Inventory.WahooModified = WahooRecordStatus.RowSaved;
                }
                if (this.SelectedEmployee.PayTypes is not null)
                {
                    this.SelectedEmployee.PayTypes.WahooModified = WahooRecordStatus.RowSaved;
                }
                if (this.SelectedEmployee.Templates is not null)
                {
                    this.SelectedEmployee.Templates.WahooModified = WahooRecordStatus.RowSaved;
                }
                this.HideBusy();
            }
            catch (Exception ex)
            {
                // A zero id means the transaction was never opened, and RollbackTransactionAsync
                // then does nothing.
                await this.RollbackTransactionAsync(transactionId);
                this.HideBusy(true);
                _logger?.LogError(ex, " There was an issue with saving the employee permissions.");
                WpfMessageBox.Show(WpfWindow, " There was an issue with saving the employee permissions.", "Error", MessageBoxButton.OK, MessageBoxImage.Error, ex);
            }
        }
        try
        {
            // Outside modify mode this stage is skipped; inside it, any changes still pending in
            // EmpRefList are written without a transaction.
            if (this.InModify)
            {
                this.ShowBusy("Saving Employee Permissions");
                if (this.SelectedEmployee is not null)
                    await this.SelectedEmployee.EmpRefList.UpdateAsync();
                this.HideBusy();
            }
        }
        catch (Exception ex)
        {
            this.HideBusy(true);
            _logger?.LogError(ex, " There was an issue with saving the employee permissions.");
            WpfMessageBox.Show(WpfWindow, " There was an issue with saving the employee permissions.", "Error", MessageBoxButton.OK, MessageBoxImage.Error, ex);
        }
        try
        {
            // Leaving modify mode here also clears the tree and the title, and the completion
            // message follows.
            this.InModify = false;
            this.GaltezaPermissionsTv.Clear();
            UpdatePermissionBoxTitle();
            WpfMessageBox.Show("Saving has completed.", "Saving Complete", MessageBoxButton.OK, MessageBoxImage.Information);
        }
        catch (Exception ex)
        {
            this.HideBusy(true);
            _logger?.LogError(ex, " Employee permissions were saved, but an error occurred while exiting the modify state.");
            WpfMessageBox.Show(WpfWindow, " Employee permissions were saved, but an error occurred while exiting the modify state.", "Error", MessageBoxButton.OK, MessageBoxImage.Error, ex);
        }
    }

    /// <summary>
    /// Offers to save or discard pending table-level changes first, then reloads the employee's
    /// rows and builds a tree listing every item so each can be marked.
    /// </summary>
    [RelayCommand]
    private async Task ModifyPermissionsAsync()
    {
        if (this.SelectedEmployee is not null)
        {
            this.ShowBusy("Loading Employee Settings");
            // The helper returns true when nothing was pending or after a save, and false after
            // the user answers No or when no employee is selected; only on true does modify mode
            // begin.
            bool changesMade = await this.ListView_BeforeEmployeeSelectionChangeAsync();
            if (!changesMade)
            {
                this.HideBusy();
                return;
            }
            // Must be set before GenerateTemplateTree runs, because that method marks template
            // nodes Modifiable only while InModify is true.
            this.InModify = true;
            try
            {
                // Replaces the placeholder contents of EmpRefList with every stored Tc_Permit row
                // of this employee, item-level and table-level together.
                await this.SelectedEmployee.EmpRefList.PrepareWahooQueryAndReadResults($"Select * from Tc_Permit where employeeId = {this.SelectedEmployee.EmpId};");
            }
            catch (Exception ex)
            {
                this.HideBusy(true);
                _logger?.LogError(ex, " There was an issue with loading the employee permissions for the modify screen.");
                WpfMessageBox.Show(WpfWindow, " There was an issue with loading the employee permissions for the modify screen.", "Error", MessageBoxButton.OK, MessageBoxImage.Error, ex);
            }
            // Points the four table-level properties at the rows from this fresh read, so later
            // HasFlag checks and saves use rows that belong to EmpRefList.
            this.UpdateTableReferences();
            #region update treeview if new
            PermissionsTreeNode payRoot = new()
            {
                DisplayName = "Payroll Types",
                ItemImage = PayTypeIcon
            };
            // load payroll types to the permissions table
            if (this._tcRepoData.ViewPRTypesTable is not null)
            {
                foreach (PRTypes prtype in this._tcRepoData.ViewPRTypesTable.Rows)
                {
                    // Each node gets a new Tc_Permit describing the item, built from the lookup
                    // row and not looked up in EmpRefList.
                    Tc_Permit payPerm = new()
                    {
                        EmployeeId = this.SelectedEmployee.EmpId,
                        RefTableType = (int)ReferenceTableTypes.PayTypes,
                        RefDataId = prtype.PRTypesId.GetValueOrDefault()
                    };
                    PermissionsTreeNode payTypeNode = new(payPerm)
                    {
                        Parent = payRoot,
                        DisplayName = prtype.Description,
                        SelectedEmployee = this.SelectedEmployee,
                        Modifiable = true,
                        ItemImage = PayTypeIcon
                    };
                    payRoot.Children.Add(payTypeNode);
                }
            }
            this.GaltezaPermissionsTv.Add(payRoot);

            // load templates to permissions table
            PermissionsTreeNode templateRoot = new()
            {
                DisplayName = "Templates",
                Permission = { RefDataId = 0 },
                ItemImage = TemplateIcon
            };
            // Keeps templates with Status 1 and groups them by parent id, so indexing the lookup
            // with an id gives every direct child of that template.
            ILookup<int?, TCTemplates> tctGrouped = this._tcRepoData.ViewTemplateTable?.Rows.Where(wh => wh.Status == 1).ToLookup(gb => gb.parent)!;
            this.GenerateTemplateTree(templateRoot, tctGrouped);
            this.GaltezaPermissionsTv.Add(templateRoot);

            // load inventory to permissions table
            PermissionsTreeNode invRoot = new()
            {
                DisplayName = "Inventory",
                ItemImage = InventoryIcon
            };
            // Drops rows whose Type or ActiveStatus is "I" in any letter case, then groups by
            // upper-cased category with a null category as the empty string; for example "tools"
            // and "Tools" both fall under "TOOLS", and the empty-key group sorts first.
            var inventoryGrouped = this._tcRepoData.ViewInventoryTable?.Rows.Where(wh => !string.Equals(wh.Type, "I", StringComparison.OrdinalIgnoreCase) && !string.Equals(wh.ActiveStatus, "I", StringComparison.OrdinalIgnoreCase))
                       .OrderBy(gb => gb.Category?.ToUpper() ?? string.Empty)
                       .GroupBy(gb => gb.Category?.ToUpper() ?? string.Empty)
                       .OrderBy(ob => ob.Key);
            if (inventoryGrouped is not null)
            {
                foreach (IGrouping<string, Inventor>? invGroup in inventoryGrouped)
                {
                    // A category node is built without a Tc_Permit of its own and only groups the
                    // item nodes below it.
                    PermissionsTreeNode invGroupNode = new()
                    {
                        DisplayName = invGroup.Key,
                        ItemImage = InventoryIcon,
                        SelectedEmployee = this.SelectedEmployee,
                        Modifiable = true
                    };
                    foreach (Inventor inventor in invGroup)
                    {
                        Tc_Permit invPerm = new()
                        {
                            EmployeeId = this.SelectedEmployee.EmpId,
                            RefTableType = (int)ReferenceTableTypes.Inventory,
                            RefDataId = inventor.InventorId
                        };
                        PermissionsTreeNode invNode = new(invPerm)
                        {
                            DisplayName = $"{inventor.Code} {inventor.Description}",
                            Parent = invGroupNode,
                            SelectedEmployee = this.SelectedEmployee,
                            Modifiable = true,
                            ItemImage = InventoryIcon
                        };
                        invGroupNode.Children.Add(invNode);
                    }
                    invRoot.Children.Add(invGroupNode);
                }
            }
            this.GaltezaPermissionsTv.Add(invRoot);

            // load equipment to permissions table
            PermissionsTreeNode equipRoot = new()
            {
                DisplayName = "Equipment",
                ItemImage = EquipmentIcon
            };
            if (this._tcRepoData.ViewEquipmentTable is not null)
            {
                foreach (Equipmen equipment in this._tcRepoData.ViewEquipmentTable.Rows)
                {
                    // Equipment with a disposal date set is left out of the tree.
                    if (equipment.DisposalDate is null)
                    {
                        Tc_Permit equipPerm = new()
                        {
                            EmployeeId = this.SelectedEmployee.EmpId,
                            RefTableType = (int)ReferenceTableTypes.Equipment,
                            RefDataId = equipment.EquipmenId
                        };
                        PermissionsTreeNode equipNode = new(equipPerm)
                        {
                            Parent = equipRoot,
                            DisplayName = $"{equipment.Code} {equipment.Name}",
                            SelectedEmployee = this.SelectedEmployee,
                            Modifiable = true,
                            ItemImage = EquipmentIcon
                        };
                        equipRoot.Children.Add(equipNode);
                    }
                }
            }
            this.GaltezaPermissionsTv.Add(equipRoot);

            #endregion
            this.HideBusy();
            // These are raised again once the tree is complete, so bound commands re-query their
            // state after the busy indicator is gone.
            this.OnPropertyChanged(nameof(this.CanCopy));
            this.OnPropertyChanged(nameof(this.CanModify));
            this.OnPropertyChanged(nameof(this.CanCancel));
            this.UpdatePermissionBoxTitle();

        }
    }
    /// <summary>
    /// Builds a tree of the employee's effective permissions: per table, when the employee's All
    /// flag is set the listed item rows are removed from the full list, and otherwise only listed
    /// items appear; none of the nodes are Modifiable.
    /// </summary>
    [RelayCommand]
    private async Task ViewPermissionsAsync()
    {
        if (this.SelectedEmployee is not null)
        {
            // View mode and an empty tree are set before the reload so the screen changes state at
            // once.
            this.InView = true;
            this.GaltezaPermissionsTv.Clear();
            this.ShowBusy("Loading permissions");
            // Unlike Modify, the result is ignored, so the view is built even after the user
            // answers No and the pending changes are undone.
            await this.ListView_BeforeEmployeeSelectionChangeAsync();
            try
            {
                await this.SelectedEmployee.EmpRefList.PrepareWahooQueryAndReadResults($"Select * from Tc_Permit where employeeId = {this.SelectedEmployee.EmpId};");
            }
            catch (Exception ex)
            {
                this.HideBusy(true);
                _logger?.LogError(ex, " There was an issue with loading the employee permissions for the view screen.");
                WpfMessageBox.Show(WpfWindow, " There was an issue with loading the employee permissions for the view screen.", "Error", MessageBoxButton.OK, MessageBoxImage.Error, ex);
            }
            this.UpdateTableReferences();
            #region update treeview if new
            PermissionsTreeNode payRoot = new()
            {
                DisplayName = "Payroll Types",
                ItemImage = PayTypeIcon
            };
            // load payroll types to the permissions table
            ObservableCollection<PRTypes>? prTypes;
            IEnumerable<Tc_Permit>? prPermissions;
            if (this.SelectedEmployee.AllPayTypes) //if all pay types we have to remove the checked items from the all list
            {
                prTypes = this._tcRepoData.ViewPRTypesTable?.Rows.ToObservableCollection();
                prPermissions = this.SelectedEmployee.EmpRefList.Rows!
                    .Where(wh => wh.RefTableType == (int)ReferenceTableTypes.PayTypes);
                if (prTypes is not null)
                {
                    foreach (Tc_Permit except in prPermissions)
                    {
                        // Matching is by id only, so a stored row whose id has no pay type is
                        // skipped.
                        PRTypes? found = prTypes.FirstOrDefault(fd => fd.PRTypesId == except.RefDataId);
                        if (found is not null)
                            prTypes.Remove(found);
                    }
                    if (prTypes.Any()) //if there are any pay types left
                    {
                        foreach (PRTypes payType in prTypes)
                        {
                            Tc_Permit payPerm = new()
                            {
                                EmployeeId = this.SelectedEmployee.EmpId,
                                RefTableType = (int)ReferenceTableTypes.PayTypes,
                                RefDataId = payType.PRTypesId.GetValueOrDefault()
                            };
                            PermissionsTreeNode payTypeNode = new(payPerm)
                            {
                                Parent = payRoot,
                                DisplayName = payType.Description ?? string.Empty,
                                SelectedEmployee = this.SelectedEmployee,
                                ItemImage = PayTypeIcon
                            };
                            payRoot.Children.Add(payTypeNode);
                        }
                    }
                }
            }
            else
            {
                // Each stored row becomes a node as it is; when no pay type matches its id, the
                // node keeps its default DisplayName.
                prPermissions = this.SelectedEmployee.EmpRefList.Rows!.Where(wh => wh.RefTableType == (int)ReferenceTableTypes.PayTypes);
                foreach (Tc_Permit payPerm in prPermissions)
                {
                    PRTypes? payCode = this._tcRepoData.ViewPRTypesTable?.Rows!.FirstOrDefault(fd => fd.PRTypesId == payPerm.RefDataId);
                    PermissionsTreeNode payTypeNode = new(payPerm);
                    if (payCode is not null)
                        payTypeNode.DisplayName = payCode.Description ?? string.Empty;
                    payTypeNode.Parent = payRoot;
                    payTypeNode.SelectedEmployee = this.SelectedEmployee;
                    payTypeNode.ItemImage = PayTypeIcon;
                    payRoot.Children.Add(payTypeNode);
                }
            }
            //sort children of paytypes
            payRoot.Children = payRoot.Children.OrderBy(ob => ob.DisplayName).ToObservableCollection();

            this.GaltezaPermissionsTv.Add(payRoot);

            // load templates to permissions table
            PermissionsTreeNode templateRoot = new() { DisplayName = "Templates", Permission = { RefDataId = 0 }, ItemImage = TemplateIcon };
            // Only templates with Status 1 take part, as in the modify tree.
            ObservableCollection<Galteza.Data.Tables.TCTemplates>? templates = this._tcRepoData.ViewTemplateTable?.Rows.Where(wh => wh.Status == 1).ToObservableCollection();
            IEnumerable<Tc_Permit> templatePermissions = this.SelectedEmployee.EmpRefList.Rows!.Where(wh => wh.RefTableType == (int)ReferenceTableTypes.Templates);
            if (this.SelectedEmployee.AllTemplates)
            {
                foreach (Tc_Permit except in templatePermissions)
                {
                    Galteza.Data.Tables.TCTemplates? found = templates?.FirstOrDefault(fd => fd.Id == except.RefDataId);
                    if (found is not null)
                        templates?.Remove(found);
                }
            }
            else // we only want templates that the employee has been granted, so don't include any templates the employee isn't assigned
            {
                // Only templates named by a stored row are kept; a kept template still appears
                // only if its parents up to the root key 0 are kept too, because
                // GenerateTemplateTree walks down from the root.
                ObservableCollection<Galteza.Data.Tables.TCTemplates>? assignedTemplates = [];
                foreach (Tc_Permit except in templatePermissions)
                {
                    Galteza.Data.Tables.TCTemplates? found = templates?.FirstOrDefault(fd => fd.Id == except.RefDataId);
                    if (found is not null)
                        assignedTemplates.Add(found);
                }
                templates = assignedTemplates;
            }
            if (templates is not null && templates.Any())
            {
                // ToLookup keeps source order inside each group, so sibling templates come out
                // sorted by DisplayName.
                ILookup<int?, TCTemplates> tctGrouped = templates.OrderBy(ob => ob.DisplayName).ToLookup(i => i.parent);
                //if there are no matches, the iterating stops so no need to worry about filtering here.
                this.GenerateTemplateTree(templateRoot, tctGrouped);
            }

            this.GaltezaPermissionsTv.Add(templateRoot);

            // load inventory to permissions table
            PermissionsTreeNode invRoot = new()
            {
                DisplayName = "Inventory",
                ItemImage = InventoryIcon
            };
            // Uses the same Type and ActiveStatus filter as the modify tree.
            var inventory = this._tcRepoData.ViewInventoryTable?.Rows.Where(wh => !string.Equals(wh.Type, "I", StringComparison.OrdinalIgnoreCase) && !string.Equals(wh.ActiveStatus, "I", StringComparison.OrdinalIgnoreCase)).ToObservableCollection();
            IEnumerable<Tc_Permit> invenPermissions = this.SelectedEmployee.EmpRefList.Rows!.Where(wh => wh.RefTableType == (int)ReferenceTableTypes.Inventory);
            if (this.SelectedEmployee.AllInventory)
            {
                // A stored row whose id is not in the filtered inventory is ignored here.
                foreach (Tc_Permit except in invenPermissions)
                {
                    Galteza.Data.Tables.Inventor? found = inventory?.FirstOrDefault(fd => fd.InventorId == except.RefDataId);
                    if (found is not null)
                        inventory?.Remove(found);
                }
            }
            else // we only want inventory that the employee has been granted, so don't include any inventory the employee isn't assigned
            {
                ObservableCollection<Galteza.Data.Tables.Inventor>? assignedInventory = [];
                foreach (Tc_Permit except in invenPermissions)
                {
                    Galteza.Data.Tables.Inventor? found = inventory?.FirstOrDefault(fd => fd.InventorId == except.RefDataId);
                    if (found is not null)
                        assignedInventory.Add(found);
                }
                inventory = assignedInventory;
            }
            // The remaining rows are grouped by upper-cased category, with null as the empty
            // string, and the groups are ordered by that key.
            var inventoryGrouped = inventory?.OrderBy(ob => ob.Code)
                       .OrderBy(gb => gb.Category?.ToUpper() ?? string.Empty)
                       .GroupBy(gb => gb.Category?.ToUpper() ?? string.Empty)
                       .OrderBy(ob => ob.Key);
            if (inventoryGrouped is not null)
            {
                foreach (IGrouping<string, Inventor>? invGroup in inventoryGrouped)
                {
                    // As in the modify tree, the category node has no Tc_Permit and only holds its
                    // items.
                    PermissionsTreeNode invGroupNode = new()
                    {
                        DisplayName = invGroup.Key,
                        ItemImage = InventoryIcon,
                        SelectedEmployee = this.SelectedEmployee
                    };
                    foreach (Inventor inventor in invGroup)
                    {
                        Tc_Permit invPerm = new()
                        {
                            EmployeeId = this.SelectedEmployee.EmpId,
                            RefTableType = (int)ReferenceTableTypes.Inventory,
                            RefDataId = inventor.InventorId
                        };
                        PermissionsTreeNode invNode = new(invPerm)
                        {
                            DisplayName = $"{inventor.Code} {inventor.Description}",
                            Parent = invGroupNode,
                            SelectedEmployee = this.SelectedEmployee,
                            ItemImage = InventoryIcon
                        };
                        invGroupNode.Children.Add(invNode);
                    }
                    invRoot.Children.Add(invGroupNode);
                }
            }
            this.GaltezaPermissionsTv.Add(invRoot);

            // load equipment to permissions table
            PermissionsTreeNode equipRoot = new()
            {
                DisplayName = "Equipment",
                ItemImage = EquipmentIcon
            };
            if (this.SelectedEmployee.AllEquipment)
            {
                // Disposed equipment is excluded before the listed rows are removed.
                ObservableCollection<Galteza.Data.Tables.Equipmen>? equipment = this._tcRepoData.ViewEquipmentTable?.Rows.Where(wh => wh.DisposalDate is null).ToObservableCollection();
                IEnumerable<Tc_Permit> equipPermissions = this.SelectedEmployee.EmpRefList.Rows!.Where(wh => wh.RefTableType == (int)ReferenceTableTypes.Equipment);
                foreach (Tc_Permit except in equipPermissions)
                {
                    Galteza.Data.Tables.Equipmen? found = equipment?.FirstOrDefault(fd => fd.EquipmenId == except.RefDataId);
                    if (found is not null)
                        equipment?.Remove(found);
                }
                if (equipment is not null && equipment.Any())
                {
                    foreach (Equipmen equip in equipment)
                    {

                        Tc_Permit equipPerm = new()
                        {
                            EmployeeId = this.SelectedEmployee.EmpId,
                            RefTableType = (int)ReferenceTableTypes.Equipment,
                            RefDataId = equip.EquipmenId
                        };
                        PermissionsTreeNode equipNode = new(equipPerm)
                        {
                            Parent = equipRoot,
                            DisplayName = $"{equip.Code} {equip.Name}",
                            SelectedEmployee = this.SelectedEmployee,
                            ItemImage = EquipmentIcon
                        };
                        equipRoot.Children.Add(equipNode);
                    }
                }
            }
            else // only show assigned equipment, nothing else
            {
                // This branch does not check DisposalDate, so any listed equipment is shown; a row
                // whose id matches no equipment keeps the node's default DisplayName.
                IEnumerable<Tc_Permit> equipPermissions = this.SelectedEmployee.EmpRefList.Rows!.Where(wh => wh.RefTableType == (int)ReferenceTableTypes.Equipment);
                foreach (Tc_Permit equipPerm in equipPermissions)
                {
                    Galteza.Data.Tables.Equipmen? equip = this._tcRepoData.ViewEquipmentTable?.Rows.FirstOrDefault(fd => fd.EquipmenId == equipPerm.RefDataId);
                    var equipmentNode = new PermissionsTreeNode(equipPerm);
                    if (equip is not null)
                        equipmentNode.DisplayName = $"{equip.Code} {equip.Name}";
                    equipmentNode.Parent = equipRoot;
                    equipmentNode.SelectedEmployee = this.SelectedEmployee;
                    equipmentNode.ItemImage = EquipmentIcon;
                    equipRoot.Children.Add(equipmentNode);
                }
            }
            // Sorted after both branches, as the pay types are.
            equipRoot.Children = equipRoot.Children.OrderBy(ob => ob.DisplayName).ToObservableCollection();

            this.GaltezaPermissionsTv.Add(equipRoot);

            #endregion

            this.HideBusy();
            this.OnPropertyChanged(nameof(this.CanCopy));
            this.OnPropertyChanged(nameof(this.CanModify));
            this.OnPropertyChanged(nameof(this.CanCancel));
            // CanSave is raised here as well, because view mode turns it off.
            this.OnPropertyChanged(nameof(this.CanSave));
            this.UpdatePermissionBoxTitle();

        }
    }
    /// <summary>
    /// Resets both modes, the tree and the title; rows already changed in EmpRefList are left as
    /// they are.
    /// </summary>
    [RelayCommand]
    private Task CancelPermissionsAsync()
    {
        this.InModify = false;
        this.InView = false;
        this.GaltezaPermissionsTv.Clear();
        UpdatePermissionBoxTitle();
        return Task.CompletedTask;
    }
    /// <summary>
    /// Stores only the employee's id and name; the rows themselves are read from the database when
    /// paste runs, so anything saved for that employee after copying is included.
    /// </summary>
    [RelayCommand]
    private Task CopyEmployeePermissionsAsync()
    {
        if (this.SelectedEmployee is null)
            return Task.CompletedTask;
        // A nonzero id turns CanPaste on through the generated notification.
        this.CopiedEmployeeId = this.SelectedEmployee.EmpId;
        this.CopiedEmployeeName = this.SelectedEmployee.DisplayName;
        this.OnPropertyChanged(nameof(this.CanCancel));
        this.OnPropertyChanged(nameof(this.CanModify));
        this.OnPropertyChanged(nameof(this.CanView));
        return Task.CompletedTask;
    }
    /// <summary>
    /// Replaces every stored row of the selected employee with copies of the copied employee's rows
    /// in one transaction, then reloads them into EmpRefList.
    /// </summary>
    [RelayCommand]
    private async Task PasteEmployeePermissionsAsync()
    {
        if (this.SelectedEmployee is null)
            return;
        // Pasting onto the copied employee would delete the very rows the insert reads, so it
        // returns without doing anything.
        if (this.SelectedEmployee.EmpId == this.CopiedEmployeeId)
            return;
        int transactionId = 0;
        try
        {
            this.ShowBusy("Pasting permissions");
            transactionId = await this.SelectedEmployee.EmpRefList.PortalInterfaceCalls.TransactionMaintAsync(0);
            // refresh is false because the pasted rows bring the source's table-level rows with
            // them, and fresh ones would add a second set; the transaction id makes a failed
            // delete rethrow into the catch below so it rolls back.
            await this.ClearPermissionsForEmployee(false,transactionId);
            // The select list uses the T-SQL alias = value form, so every copied row gets the
            // target employee's id while keeping its type and data id.
            await this.SelectedEmployee.EmpRefList.PortalInterfaceCalls.ExecuteNonQueryAsync($"Insert into Tc_Permit (EmployeeId, RefTableType, RefDataId) " +
                $"Select EmployeeId={this.SelectedEmployee.EmpId}, RefTableType, RefDataId from Tc_Permit " +
                $"Where EmployeeId = {this.CopiedEmployeeId};",transactionId);
            await this.SelectedEmployee.EmpRefList.PortalInterfaceCalls.TransactionMaintAsync(transactionId,TransactionActionEnum.Commit);
            // Runs after the commit so the reload sees the pasted rows.
            await this.SelectedEmployee.EmpRefList.PrepareWahooQueryAndReadResults($"Select * from Tc_Permit where employeeId = {this.SelectedEmployee.EmpId};");
            this.HideBusy();
        }
        catch (Exception ex)
        {
            await this.RollbackTransactionAsync(transactionId);
            this.HideBusy(true);
            _logger?.LogError(ex, " There was an issue with pasting employee permissions.");
            WpfMessageBox.Show(WpfWindow, " There was an issue with pasting employee permissions.", "Error", MessageBoxButton.OK, MessageBoxImage.Error, ex);
        }

        // Runs whether or not the paste failed, pointing the four table-level properties at
        // whatever rows EmpRefList now holds.
        this.UpdateTableReferences();
    }

    [RelayCommand]
    private async Task ClearEmployeePermissionsAsync()
    {
        // Uses the defaults, so the delete runs without a transaction and four fresh table-level
        // rows are written afterwards.
        await this.ClearPermissionsForEmployee();
    }

    /// <summary>
    /// Empties EmpRefList, deletes every stored Tc_Permit row of the employee, and with refresh
    /// true adds and writes four table-level rows with RefDataId 0.
    /// </summary>
    private async Task ClearPermissionsForEmployee(bool refresh = true, int transactionId = 0)
    {
        if (this.SelectedEmployee is null)
            return;
        // The in-memory rows are cleared before the database delete is attempted.
        this.SelectedEmployee.EmpRefList.Rows.Clear();
        try
        {
            await this.SelectedEmployee.EmpRefList.PortalInterfaceCalls.ExecuteNonQueryAsync($"Delete from Tc_Permit where EmployeeId = {this.SelectedEmployee.EmpId};", transactionId);
        }
        catch (Exception ex)
        {
            // Inside a caller's transaction the error is rethrown so that caller can roll back;
            // without one it is reported here and the refresh is skipped.
            if (transactionId != 0)
                throw;
            this.HideBusy(true);
            _logger?.LogError(ex, " There was an issue with clearing employee permissions.");
            WpfMessageBox.Show(WpfWindow, " There was an issue with clearing employee permissions.", "Error", MessageBoxButton.OK, MessageBoxImage.Error, ex);
            return;
        }
        if (refresh)
        {
            // Each new row is created in EmpRefList through AddPermissionToTable and becomes the
            // employee's table-level row of that kind.
            this.SelectedEmployee.Equipment = AddPermissionToTable(this.SelectedEmployee.EmpId, (int)ReferenceTableTypes.EquipmentTableLvl, 0, this.SelectedEmployee.EmpRefList);
            this.SelectedEmployee.Inventory = AddPermissionToTable(this.SelectedEmployee.EmpId, (int)ReferenceTableTypes.InventoryTableLvl, 0, this.SelectedEmployee.EmpRefList);
            this.SelectedEmployee.PayTypes = AddPermissionToTable(this.SelectedEmployee.EmpId, (int)ReferenceTableTypes.PayTypesTableLvl, 0, this.SelectedEmployee.EmpRefList);
            this.SelectedEmployee.Templates = AddPermissionToTable(this.SelectedEmployee.EmpId, (int)ReferenceTableTypes.TemplatesTableLvl, 0, this.SelectedEmployee.EmpRefList);
            // Passes the same transaction id, which is 0 when called from the clear command.
            await this.SelectedEmployee.EmpRefList.UpdateAsync(transactionId);
        }
    }
    /// <summary>
    /// Decides whether work on the selected employee may go on while table-level rows have unsaved
    /// changes: true when nothing is pending or after saving, false after discarding or when
    /// nothing is selected.
    /// </summary>
    [RelayCommand]
    private async Task<bool> ListView_BeforeEmployeeSelectionChangeAsync()
    {
        if (this.SelectedEmployee is null)
            return await Task.FromResult(false);

        // The null-conditional checks make a missing row count as unchanged; any one changed row
        // is enough to prompt.
        bool hasChanges =
        this.SelectedEmployee.Equipment?.WahooModified.HasFlag(WahooRecordStatus.RowModified) == true ||
            this.SelectedEmployee.Inventory?.WahooModified.HasFlag(WahooRecordStatus.RowModified) == true ||
            this.SelectedEmployee.PayTypes?.WahooModified.HasFlag(WahooRecordStatus.RowModified) == true ||
            this.SelectedEmployee.Templates?.WahooModified.HasFlag(WahooRecordStatus.RowModified) == true;

        if (!hasChanges)
            return true;

        var result = WpfMessageBox.Show(
            $" There are unsaved table changes to your permission set. Would you like to save? {Environment.NewLine} {Environment.NewLine} Answering no will cancel your current changes.",
            "Unsaved Changes", MessageBoxButton.YesNo
        );

        switch (result)
        {
            // SavePermissionsAsync also leaves modify mode, clears the tree and shows its own
            // completion message before this returns true.
            case MessageBoxResult.Yes:
                await this.SavePermissionsAsync();
                return true;

            // Each existing table-level row is undone in EmpRefList, and PropertyChange then lets
            // bindings on the list entry refresh.
            case MessageBoxResult.No:
                // discard the unsaved table level changes
                if (this.SelectedEmployee.Equipment is not null)
                    this.SelectedEmployee.EmpRefList.UndoRow(this.SelectedEmployee.Equipment);
                if (this.SelectedEmployee.Inventory is not null)
                    this.SelectedEmployee.EmpRefList.UndoRow(this.SelectedEmployee.Inventory);
                if (this.SelectedEmployee.PayTypes is not null)
                    this.SelectedEmployee.EmpRefList.UndoRow(this.SelectedEmployee.PayTypes);
                if (this.SelectedEmployee.Templates is not null)
                    this.SelectedEmployee.EmpRefList.UndoRow(this.SelectedEmployee.Templates);
                this.SelectedEmployee.PropertyChange();
                return false;

            // Any result other than Yes or No is treated like No but without undoing the rows.
            default:
                return false;
        }
    }

    /// <summary>
    /// Makes sure EmpRefList holds a row for the given employee and RefTableType and copies the
    /// given RefDataId into it; only the first matching row is updated.
    /// </summary>
    private void UpdatePermissionList(Tc_Permit permission)
    {
        if (this.SelectedEmployee is null)
            return;
        Tc_Permit? tableLevelRow = this.SelectedEmployee.EmpRefList.Rows.FirstOrDefault(perm => permission.EmployeeId == perm.EmployeeId && perm.RefTableType == permission.RefTableType);
        if (tableLevelRow is null)
        {
            // A row is created through NewRow(true) only when none matches, and is then given the
            // employee and type before RefDataId is set below.
            tableLevelRow = this.SelectedEmployee.EmpRefList.NewRow(true);
            tableLevelRow.EmployeeId = permission.EmployeeId;
            tableLevelRow.RefTableType = permission.RefTableType;
        }
        tableLevelRow.RefDataId = permission.RefDataId;
    }

    /// <summary>
    /// Failures are only logged, so the error that led to the rollback is still the one shown to
    /// the user.
    /// </summary>
    private async Task RollbackTransactionAsync(int transactionId)
    {
        // A zero id means no transaction was opened; with no selected employee there is no
        // connection to call through.
        if (transactionId == 0 || this.SelectedEmployee is null)
            return;
        try
        {
            await this.SelectedEmployee.EmpRefList.PortalInterfaceCalls.TransactionMaintAsync(transactionId, TransactionActionEnum.Rollback);
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, " There was an issue with rolling back the transaction.");
        }
    }

    /// <summary>
    /// InModify is tested first, so if both flags were set the title would read "Exceptions".
    /// </summary>
    private void UpdatePermissionBoxTitle()
    {
        if (this.InModify)
        {
            this.PermissionBoxTitle = "Exceptions";
        }
        else if (this.InView)
        {
            this.PermissionBoxTitle = "Permissions";
        }
        else
        {
            this.PermissionBoxTitle = string.Empty;
        }
    }
    /// <summary>
    /// Walks the template lookup depth first, adding a node for each child of parentNode's
    /// RefDataId and then the children of that node; for example, with the root at key 0, templates
    /// 5 and 7 with parent 0 become root children and template 9 with parent 5 goes under node 5.
    /// </summary>
    public void GenerateTemplateTree(PermissionsTreeNode parentNode, ILookup<int?, TCTemplates> tctGrouped)
    {
        // A null lookup or a parent with no children adds nothing, so leaves end the recursion.
        if (tctGrouped is not null && tctGrouped.Contains(parentNode.Permission.RefDataId))
        {
            foreach (TCTemplates template in tctGrouped[parentNode.Permission.RefDataId])
            {
                PermissionsTreeNode node = new(new()
                {
                    EmployeeId = SelectedEmployee?.EmpId ?? 0,
                    RefTableType = (int)ReferenceTableTypes.Templates,
                    RefDataId = template.Id
                })
                {
                    DisplayName = template.DisplayName,
                    Parent = parentNode,
                    SelectedEmployee = SelectedEmployee,
                    ItemImage = TemplateIcon
                };
                // Nodes are editable only in modify mode; in view mode they keep the default.
                if (InModify)
                {
                    node.Modifiable = true;
                }
                parentNode.Children.Add(node);
                // Checked again so the recursive call happens only for templates that have
                // children.
                if (tctGrouped.Contains(node.Permission.RefDataId))
                {
                    this.GenerateTemplateTree(node, tctGrouped);
                }
            }
        }
    }

    /// <summary>
    /// Reads one thumbnail by graphic id and turns it into a BitmapSource, returning null when
    /// there is no value, when the value is not a byte array, or when anything fails.
    /// </summary>
    private async Task<BitmapSource?> GetImageThumbnailsAsync(int? graphicsId, ISqlInterfaceCalls wahooConnection)
    {
        try
        {
            object? thumbnail = await wahooConnection.ExecuteScalerAsync("select Thumbnail from Graphics where GraphicID=" + graphicsId, 0, false);
            if (thumbnail is null)
                return null;
            BitmapSource? image = null;
            byte[]? imageBytes = thumbnail as byte[];
            // The conversion runs on the application's dispatcher thread, because WPF objects
            // belong to the thread that creates them.
            await Application.Current.Dispatcher.InvokeAsync(() =>
            {
                if (imageBytes is null)
                    return;
                image = ImageManagement.ConvertFromByteArray(imageBytes, 0);
            });
            return image;
        }
        catch (Exception ex)
        {
            this.HideBusy(true);
            _logger?.LogError(ex, " There was an issue getting image thumbnails.");
            WpfMessageBox.Show(WpfWindow, " There was an issue getting image thumbnails.", "Error", MessageBoxButton.OK, MessageBoxImage.Error, ex);
            return null;
        }
    }

    #region SetTableReferences

    /// <summary>
    /// Builds one list entry per employee, linking the four table-level rows found in
    /// employeePermission or creating each missing one there with RefDataId 0; returns true when at
    /// least one row was created, so the caller knows to write the table.
    /// </summary>
    private async Task<bool> SetTableReferences(WahooTable<Tc_Permit> employeePermission, WahooTable<PrFile> employeeList)
    {
        // Notifications are held back while the list is cleared and refilled, and turned back on
        // after the loop.
        this.GaltezaEmpList.SuppressChangeNotifications = true;
        this.GaltezaEmpList.Clear();
        var insertedPerm = false;
        foreach (PrFile employee in employeeList.Rows)
        {
            // The entry is keyed by PrFileId, the same id stored as EmployeeId in Tc_Permit.
            GaltezaMyListItems employeeEntry = new(employee.PrFileId)
            {
                DisplayName = employee.FullName,
                EmployeeNumber = employee.EmpNbr
            };

            Tc_Permit? foundEquipPermission = employeePermission.Rows.FirstOrDefault(eqp => employee.PrFileId == eqp.EmployeeId && eqp.RefTableType == (int)ReferenceTableTypes.EquipmentTableLvl);
            if (foundEquipPermission is not null)
            {
                employeeEntry.Equipment = foundEquipPermission;
            }
            else
            {
                // The new row is created in employeePermission, so the caller's UpdateAsync writes
                // it; setting insertedPerm records that a write is needed.
                employeeEntry.Equipment = AddPermissionToTable(employee.PrFileId, (int)ReferenceTableTypes.EquipmentTableLvl, 0, employeePermission);
                insertedPerm = true;
            }
            Tc_Permit? foundInvenPermission = employeePermission.Rows.FirstOrDefault(invP => employee.PrFileId == invP.EmployeeId && invP.RefTableType == (int)ReferenceTableTypes.InventoryTableLvl);
            if (foundInvenPermission is not null)
            {
                employeeEntry.Inventory = foundInvenPermission;
            }
            else
            {
                employeeEntry.Inventory = AddPermissionToTable(employee.PrFileId, (int)ReferenceTableTypes.InventoryTableLvl, 0, employeePermission);
                insertedPerm = true;
            }
            Tc_Permit? foundPayPermission = employeePermission.Rows.FirstOrDefault(payP => employee.PrFileId == payP.EmployeeId && payP.RefTableType == (int)ReferenceTableTypes.PayTypesTableLvl);
            if (foundPayPermission is not null)
            {
                employeeEntry.PayTypes = foundPayPermission;
            }
            else
            {
                employeeEntry.PayTypes = AddPermissionToTable(employee.PrFileId, (int)ReferenceTableTypes.PayTypesTableLvl, 0, employeePermission);
                insertedPerm = true;
            }
            Tc_Permit? foundTemplatePermission = employeePermission.Rows.FirstOrDefault(templateP => employee.PrFileId == templateP.EmployeeId && templateP.RefTableType == (int)ReferenceTableTypes.TemplatesTableLvl);
            if (foundTemplatePermission is not null)
            {
                employeeEntry.Templates = foundTemplatePermission;
            }
            else
            {
                employeeEntry.Templates = AddPermissionToTable(employee.PrFileId, (int)ReferenceTableTypes.TemplatesTableLvl, 0, employeePermission);
                insertedPerm = true;
            }

            try
            {
                this.WahooTableConfiguration(employeeEntry.EmpRefList);
                employeeEntry.EmpRefList.UserId = employeePermission.UserId;
                employeeEntry.EmpRefList.SuppressChangeNotificationsForRowsCollection = true;
                // Reads rows with RefTableType -1, which matches no ReferenceTableTypes value, to
                // set up EmpRefList against Tc_Permit before the four table-level rows are added
                // to it by hand.
                await employeeEntry.EmpRefList.PrepareReadAsync($"Select * from Tc_Permit where employeeId = {employee.PrFileId} and RefTableType = -1", "Tc_Permit", 0);
                employeeEntry.EmpRefList.SuppressChangeNotificationsForRowsCollection = false;
                // The same row objects now belong to both employeePermission and this entry's
                // EmpRefList.
                employeeEntry.EmpRefList.Rows.Add(employeeEntry.Templates);
                employeeEntry.EmpRefList.Rows.Add(employeeEntry.Inventory);
                employeeEntry.EmpRefList.Rows.Add(employeeEntry.PayTypes);
                employeeEntry.EmpRefList.Rows.Add(employeeEntry.Equipment);
                // The entry is added only when its setup succeeds; after a failure the error is
                // shown and the loop moves on to the next employee.
                this.GaltezaEmpList.Add(employeeEntry);
            }
            catch (Exception ex)
            {
                this.HideBusy(true);
                _logger?.LogError(ex, " There was an issue setting permission table references.");
                WpfMessageBox.Show(WpfWindow, " There was an issue setting permission table references.", "Error", MessageBoxButton.OK, MessageBoxImage.Error, ex);
            }
        }
        this.GaltezaEmpList.SuppressChangeNotifications = false;
        return insertedPerm;
    }

    #endregion

    #region AddPermissionToTable

    /// <summary>
    /// The row comes from table.NewRow(true) and is not written until that table's UpdateAsync
    /// runs.
    /// </summary>
    private static Tc_Permit AddPermissionToTable(int employeeId, int refTableType, int refDataId, WahooTable<Tc_Permit> table)
    {
        Tc_Permit permit = table.NewRow(true)!;
        permit.EmployeeId = employeeId;
        permit.RefTableType = refTableType;
        permit.RefDataId = refDataId;
        return permit;
    }
    #endregion

    #region UpdateTableReferences
    /// <summary>
    /// Points each table-level property at the first EmpRefList row of its type, or null when no
    /// such row is loaded; callers check these properties for null before use.
    /// </summary>
    private void UpdateTableReferences()
    {
        if (this.SelectedEmployee is null) return;
        this.SelectedEmployee.Equipment = this.SelectedEmployee.EmpRefList.Rows!.FirstOrDefault(fd => fd.RefTableType == (int)ReferenceTableTypes.EquipmentTableLvl);
        this.SelectedEmployee.Inventory = this.SelectedEmployee.EmpRefList.Rows!.FirstOrDefault(fd => fd.RefTableType == (int)ReferenceTableTypes.InventoryTableLvl);
        this.SelectedEmployee.PayTypes = this.SelectedEmployee.EmpRefList.Rows!.FirstOrDefault(fd => fd.RefTableType == (int)ReferenceTableTypes.PayTypesTableLvl);
        this.SelectedEmployee.Templates = this.SelectedEmployee.EmpRefList.Rows!.FirstOrDefault(fd => fd.RefTableType == (int)ReferenceTableTypes.TemplatesTableLvl);
    }
    #endregion

    #region OnLoaded

    /// <summary>
    /// Order matters: the lookup tables must be filled before any tree is built, and the
    /// table-level rows must be read before SetTableReferences looks in them for each employee.
    /// </summary>
    public async override Task OnLoadedAsync(object? passed)
    {
        try
        {   this.ShowBusy("Loading Permissions");
            await base.OnLoadedAsync(passed).ConfigureAwait(true);
            RefreshUserSecurityRights(MenuId.TimeCardPermissions);

            // Fills _tcRepoData with the pay type, template, inventory and equipment tables that
            // Modify and View read.
            await TimecardRepository.InitializeState(this.WahooConnection, this._tcRepoData);
            this.GaltezaPermissionsTv.Clear();

            using WahooTable<Tc_Permit> employeePermission = new();
            this.WahooTableConfiguration(employeePermission);
            employeePermission.Rows.SuppressChangeNotifications = true;
            // Reads only table-level permission rows for all employees; item-level rows are read
            // per employee when Modify or View runs.
            await employeePermission.PrepareWahooQueryAndReadResults("select * from Tc_Permit where RefTableType in (100, 101, 102, 103, 104);");
            employeePermission.Rows.SuppressChangeNotifications = false;

            using WahooTable<PrFile> employeeList = new();
            this.WahooTableConfiguration(employeeList);
            employeeList.Rows.SuppressChangeNotifications = true;
            // Only active employees are read, so only they appear in the list.
            await employeeList.PrepareWahooQueryAndReadResults("select FirstName,LastName,ImageID, EmpNbr, PrFileId from prfile where ActiveStatus='A';");
            // get employees in employee number order
            employeeList.Rows.Sort(em => em, new EmployeeNumberCompare());
            employeeList.Rows.SuppressChangeNotifications = false;
            // The rows that SetTableReferences created are written only when it reports that it
            // created some.
            if (await this.SetTableReferences(employeePermission, employeeList))
            {
                await employeePermission.UpdateAsync();
            }
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "Unable to load Timecard Permissions.");
            WpfMessageBox.Show(WpfWindow, "Unable to load Timecard Permissions.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, ex);
        }
        finally
        {
            // Runs on success and failure alike, so the busy indicator never stays up after
            // loading.
            this.HideBusy(true);
        }
    }

    #endregion

    #region OnClosing

    /// <summary>
    /// The repository data is disposed only when the base class allows the close; if closing is
    /// cancelled, the lookup tables stay usable.
    /// </summary>
    public async override Task<bool> OnClosingAsync()
    {
        bool result = await base.OnClosingAsync();
        if (result)
        {
            this._tcRepoData.Dispose();
        }
        return result;
    }

    #endregion

    partial void OnSelectedEmployeeChanged(GaltezaMyListItems? value)
    {
        // The tree's nodes were built for the previous employee and hold that employee, so they
        // are dropped whenever the selection changes.
        this.GaltezaPermissionsTv.Clear();
    }
}
