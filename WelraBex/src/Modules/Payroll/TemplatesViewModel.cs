/*
 * Backs a tree editor for timecard templates: it reads the TCTemplates and JobTypes tables, adds
 * two client side root rows, and builds a tree for one status (active or inactive) from the flat
 * rows. It supports adding, copying, cutting, pasting, deleting, validating and saving those rows.
 * _templatesTable is the single store: tree nodes are its row objects, TemplateTree holds the
 * roots built from it, and _copiedTemplate carries a node from a copy or cut to the next paste.
 * OnLoadedAsync must run first, since every command works on the rows and tree it sets up. Saving
 * writes new nodes depth-first so children receive real parent Ids, updates the table, then
 * rebuilds the tree.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.Extensions;
using Galteza.Data.Tables;
using WelraBex.Common;
using WahooORM;
using Enums = Galteza.Data.Enums;

namespace WelraBex.Modules.Payroll;

public partial class TemplatesViewModel : GaltezaBaseViewModel
{
    /// <summary>
    /// Job types read on load, with one blank JobTypes row appended after the read; validation uses
    /// them to flag leaf items whose job type has ActiveStatus "I".
    /// </summary>
    public WahooTable<JobTypes> JobTypeTable { get; } = new WahooTable<JobTypes>();
    public ObservableCollection<VmValidateErrors> ValidationErrors { get; } = new ObservableCollection<VmValidateErrors>();
    /// <summary>
    /// Holds every loaded template row plus the two root rows and any rows created here (Id 0 until
    /// saved); the tree's nodes are these same objects.
    /// </summary>
    private readonly WahooTable<TCTemplates> _templatesTable = new WahooTable<TCTemplates>();
    private readonly GlAcctData _glAcctData;
    /// <summary>
    /// Clipboard for cut or copy: set by CopyTemplateItem or CutTemplateItem, used and then cleared
    /// by PasteTemplateItem, so each cut or copy is pasted once.
    /// </summary>
    private TCTemplates _copiedTemplate;
    private readonly ILogger<TemplatesViewModel> _logger;      
    
    /// <summary>
    /// With this constructor _logger and _glAcctData stay null; logging is then skipped, and
    /// validation reports every non-blank account as bad because the lookup yields null.
    /// </summary>
    public TemplatesViewModel() {}

    [ObservableProperty] private AccountControlSettings _accountControlSet;
    [ObservableProperty] private FilterSettings _filteredSettings;
    /// <summary>
    /// False only for a root node (parent -1); true when nothing is selected.
    /// </summary>
    public bool CanChangeDisplayName => SelectedTemplate == null || (SelectedTemplate.parent != -1);
    /// <summary>
    /// True for an item-type template that is not one of the two roots.
    /// </summary>
    public bool HasSelectedItem => SelectedTemplate != null && SelectedTemplate.TemplateType == (int)Enums.TemplateTypes.Items && SelectedTemplate.parent != -1;

    public bool IsJobTypeActive => HasSelectedItem && (SelectedTemplate.HasAccount);

    /// <summary>
    /// The generated setter also raises change notices for the three derived flags, and
    /// OnSelectedTemplateChanged keeps IsSelected in step.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasSelectedItem), nameof(IsJobTypeActive), nameof(CanChangeDisplayName))]
    private TCTemplates _selectedTemplate;
    
    /// <summary>
    /// Picking an entry in the error list jumps to its template; the null raised when the selection
    /// is cleared is ignored.
    /// </summary>
    partial void OnSelectedValidateErrorChanged(VmValidateErrors value)
    {
        if (value == null) {return;}
        ErrorClick();
    }

    public TemplatesViewModel(ILogger<TemplatesViewModel> logger, GlAcctData pglAcctData) : this()
    {
        _logger = logger;
        _glAcctData = pglAcctData;
    }

    [ObservableProperty] private VmValidateErrors _selectedValidateError;
    [ObservableProperty] private ObservableCollection<TCTemplates> _templateTree;

    [RelayCommand]
    private void AddTemplateItem(object arg)
    {
        try
        {
            // Anything other than a template node is ignored.
            if (arg is TCTemplates templateItem == false) {return;}
            
            //Create a new row item
            TCTemplates newTemplate = _templatesTable.NewRow(true);
            // When the parent is itself unsaved its Id is still 0; SaveNewDanglingNodes replaces
            // this value with the real Id during save.
            newTemplate.parent = templateItem.Id;
            newTemplate.TemplateType = (int) Enums.TemplateTypes.Items;
            newTemplate.ParentNode = templateItem;
            // New items always start active, even when added under the inactive root.
            newTemplate.Status = (int)Enums.TreeFilterStatus.Active;
            templateItem.AddChildItem(newTemplate);
            SetupContextMenuForTemplateItem(newTemplate);
        }
        catch{ /*Nothing done unless debugging*/ }
    }

    [RelayCommand]
    private async Task SaveTemplateItemAsync(object arg)
    {
        try
        {
            ShowBusy("Saving Templates");
            TCTemplates rootNodeToSave;
            
            // An item counts as invalid only when AccountID is 0, not null: active, item type and
            // no children. With no selection AccountID is null, so the comparison with 0 is false
            // and this check is skipped.
            if (SelectedTemplate?.AccountID == 0 && SelectedTemplate.Status == (int)Enums.TreeFilterStatus.Active && SelectedTemplate.TemplateType == (int) Enums.TemplateTypes.Items &&  SelectedTemplate.Children.Any() == false)
            {
                WpfMessageBox.Show(WpfWindow, $"Invalid account selected for {SelectedTemplate.DisplayName}. Make sure the template has a blank or a valid account number", "Error Saving Template", MessageBoxButton.OK, MessageBoxImage.Error);
                HideBusy();
                return;
            }
                    
            foreach (TCTemplates template in _templatesTable.Rows) {

                    // Every row is checked the same way, but the save is blocked only when no row of
                    // either status has the row as its parent.
                    if (template?.AccountID == 0 && template.Status == (int)Enums.TreeFilterStatus.Active && template.TemplateType == (int) Enums.TemplateTypes.Items && template.Children.Any() == false)
                    {
                        // Children holds only nodes shown in the current tree, so rows of the
                        // other status that name this row as parent are looked up in the table.
                        // The Id guard keeps an unsaved row (Id 0) from matching every row whose
                        // parent is 0.
                        bool hasChildRows = template.Id != 0 && _templatesTable.Rows.Any(r => r.parent == template.Id);

                        if (!hasChildRows)
                        {
                            WpfMessageBox.Show(WpfWindow, $"The following active template has an invalid account number set: {template.DisplayName}. Make sure the template has a blank or a valid account number", "Error Saving Template", MessageBoxButton.OK, MessageBoxImage.Error);
                            HideBusy();
                            // The offending template is selected so the user lands on it in the
                            // tree.
                            SelectedTemplate = template;
                            return;
                        }
                    }
                    
                    // Non-item templates that cannot be deleted need a trimmed name of at least 3
                    // characters; "Ab" is rejected, "Abc" passes.
                    if (template.TemplateType != (int)Enums.TemplateTypes.Items && template.CanDelete == false)
                    {
                        string templateName = template.DisplayName.Trim();
                        if (string.IsNullOrEmpty(templateName) || templateName.Length < 3)
                        {
                            WpfMessageBox.Show(WpfWindow, $"The following template has an invalid name: {template.DisplayName}. Make sure the name is at least 3 characters", "Error Saving Template", MessageBoxButton.OK, MessageBoxImage.Error);
                            HideBusy();
                            SelectedTemplate = template;
                            return;
                        }
                    }
                }

           
            // The tree holds only the root for the status being shown, so this finds that root and
            // only its subtree is walked for unsaved nodes.
            rootNodeToSave = TemplateTree?.FirstOrDefault(i => i.parent == -1);
            if (rootNodeToSave != null) {
                await SaveNewDanglingNodes(rootNodeToSave);
            }
            // Writes every remaining change in the table, including rows marked deleted.
            await _templatesTable.UpdateAsync();
            // Marking all rows unmodified stops CheckForModifications and OnClosingAsync from
            // reporting changes that were just saved.
            foreach (TCTemplates template in _templatesTable.Rows) { template.WahooModified = WahooRecordStatus.Unmodified; }

            // The tree status comes from the tab: index 0 gives Convert.ToInt32(true) = 1, any
            // other tab gives 0.
            if (WpfWindow is TemplateWindow templateWindow) {RebuildTemplateTree(Convert.ToInt32(templateWindow.TemplateTreesTabControl.SelectedIndex == 0));}

            HideBusy();
            await ShowSaveConfirmationAsync(WpfWindow,"The changes made to the Timecard Templates have been saved successfully.","Changes saved successfully", MenuId.Templates );
            
        }
        catch(Exception ex)
        {
            // Any failure in validation, the dangling node pass or the table update ends here with
            // the busy indicator hidden and the error logged.
            HideBusy();
            _logger?.LogError( ex,"There was an issue with saving timecard templates.");
            WpfMessageBox.Show(WpfWindow, "There was an issue with saving timecard templates.", "Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
        }
    }

    [RelayCommand]
    private void CopyTemplateItem(object passed)
    {
        if (passed is TCTemplates target == false) { return; }
        _copiedTemplate = target;
        // The state is kept on the node itself and decides whether the next paste copies or moves
        // it.
        _copiedTemplate.TemplateState = TCTemplates.TcTemplateStates.Copy;
    }

    [RelayCommand]
    private void CutTemplateItem(object passed)
    {
        if (passed is TCTemplates target == false) { return; }
        _copiedTemplate = target;
        _copiedTemplate.TemplateState = TCTemplates.TcTemplateStates.Move;
    }

    [RelayCommand]
    private void PasteTemplateItem(object passed)
    {
        // Paste needs a prior copy or cut and a template node as target.
        if (_copiedTemplate is null) { return; }
        if (passed is TCTemplates target == false) { return; }

        if (_copiedTemplate.TemplateState == TCTemplates.TcTemplateStates.Copy) { CopyItem(_copiedTemplate, target); }
        if (_copiedTemplate.TemplateState == TCTemplates.TcTemplateStates.Move) { Move(_copiedTemplate, target);  }
        
        // The node's TemplateState is left as set; only the clipboard reference is cleared.
        _copiedTemplate = null;
    }

    [RelayCommand]
    private void VerifyTemplates()
    {
        ValidateTemplates();
    }
    
    [RelayCommand]
    private async Task DeleteTemplateItemAsync(object arg)
    {
        // The rights check comes first, so a user without delete rights gets the warning even for
        // an invalid argument.
        if(UserCanDelete == false)
        {
            WpfMessageBox.Show(WpfWindow, $"The user account {StaticData.GaltezaUserName} does not have sufficient rights to delete template items.", "Timecard Templates", MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }
        try
        {
            if (arg is TCTemplates templateToDelete == false) {return;}
            if (WpfMessageBox.Show(WpfWindow, $"Are you sure you want to delete the {templateToDelete.DisplayName} template?", "Timecard Templates", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes) {return;}
            
            // Collects the Ids of the nodes in the visible tree whose parent is the item being
            // deleted, plus all their descendants through Children; with no tree the result is
            // null and only the item's own Id is used.
            IEnumerable<int> selectedItemChildIds = TemplateTree?.All(i => i.Children)
                                                               .Where(i => i.parent == templateToDelete.Id)
                                                               .FlattenHierarchy(_ => true, n => n.Children)
                                                               .Select(i => i.Id);
            StringBuilder ids = new StringBuilder();
            // Builds a quoted list for the IN clauses: descendants 12 and 15 of item 7 give
            // '12','15','7'.
            if (selectedItemChildIds != null) foreach (int i in selectedItemChildIds) {ids.Append("'" + i + "',");}
            ids.Append("'" + templateToDelete.Id + "'");

            // Unsaved items (Id 0) cannot be referenced by timecards, so the query runs only for
            // saved ones.
            if (templateToDelete.Id != 0)
            {
                // Adds the TimeCardEntry rows of EntryType 1 that name any of the Ids in
                // Emp_EntryData or Acc_EntryData to the TimeCardItem rows of EntryType 1 that name
                // one in RefData1.
                object existCount = await WahooConnection.ExecuteScalerAsync(
                                                                             $"SELECT " +
                                                                             $"(SELECT COUNT(TimeCardEntryID) FROM TimeCardEntry WHERE EntryType = 1 AND (Emp_EntryData IN ({ids}) OR Acc_EntryData IN ({ids}))) + " +
                                                                             $"(SELECT COUNT(TimeCardItemId) FROM TimeCardItem WHERE EntryType = 1 AND RefData1 IN ({ids}))"
                                                                            );
                
                // The count is checked only when the scalar comes back as an int.
                if(existCount is int count)
                {
                    if(count > 0)
                    {
                        WpfMessageBox.Show(WpfWindow, $"Cannot delete the {templateToDelete.DisplayName} template because either this template or sub-items of this template are being referenced by {count.ToString()} timecards.", "Timecard Templates", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                }
            }
            templateToDelete.RemoveChildItem(templateToDelete);
            // Rows are only marked deleted in the table here; the database changes on the next
            // save.
            DeleteTemplateItemRecords(templateToDelete);
            // Cleared because entries may point at nodes that were just removed.
            ValidationErrors.Clear();
        }
        catch(Exception ex)
        {
            WpfMessageBox.Show(WpfWindow, "There was an issue deleting the selected template item.", "Unable to Delete Template Item", MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
        }
    }

    /// <summary>
    /// Sets the account to null rather than 0: validation treats null as blank, while 0 is reported
    /// as missing and blocks a save.
    /// </summary>
    public void RemoveSelectedAccountFromItem()
    {
        if(SelectedTemplate is null) {return;}
        SelectedTemplate.AccountID = null;
    }

    /// <summary>
    /// Depth-first walk: a node with Id 0 is written alone so it receives an Id, then its children
    /// are repointed to that Id before they are visited, so each level is saved before the level
    /// beneath it.
    /// </summary>
    private async Task SaveNewDanglingNodes(TCTemplates node)
    {
        if(node.Id == 0)
        {
            await _templatesTable.UpdateAsync(node);
            foreach(TCTemplates child in node.Children)
            {
                child.parent = node.Id;
            }
        }
        foreach(TCTemplates child in node.Children)
        {
            await SaveNewDanglingNodes(child);
        }
    }

    /// <summary>
    /// Acts only on error entries that carry a template. The old selection's ancestors are
    /// collapsed, the new one's expanded, and the node is scrolled to the centre of both trees.
    /// </summary>
    private void ErrorClick()
    {
        if(SelectedValidateError == null) {return;}
        if (SelectedValidateError.IsError == false){return;}
        if (SelectedValidateError.TtvItem == null) {return;}
        if(SelectedTemplate is not null)
        {
            SelectedTemplate.IsSelected = false;
        }
        OpenCloseParentNodes(SelectedTemplate, false);
        SelectedTemplate = SelectedValidateError.TtvItem;
        OpenCloseParentNodes(SelectedTemplate, true);
        SelectedTemplate.IsSelected = true;
        
        if (WpfWindow is TemplateWindow templateWindow)
        {
            templateWindow.InactiveTemplatesTree.BringIntoView(SelectedTemplate, false, true, Syncfusion.UI.Xaml.TreeView.ScrollToPosition.Center);
            templateWindow.ActiveTemplatesTree.BringIntoView(SelectedTemplate, false, true, Syncfusion.UI.Xaml.TreeView.ScrollToPosition.Center);
        }
    }

    /// <summary>
    /// Walks from the node itself up through ParentNode, setting IsExpanded on each; a null node
    /// changes nothing.
    /// </summary>
    private static void OpenCloseParentNodes(ObservableWahooTreeNode<TCTemplates> node, bool isOpen)
    {
        ObservableWahooTreeNode<TCTemplates> parent = node;
        if (isOpen)
        {
            while (parent != null)
            {
                parent.IsExpanded = true;
                parent = parent.ParentNode;
            }
        }
        else
        {
            while (parent != null)
            {
                parent.IsExpanded = false;
                parent = parent.ParentNode;
            }
        }
        
    }

    /// <summary>
    /// Deletes an item and its whole subtree from the table, deepest rows first. An unsaved item's
    /// children come from the tree, a saved item's from every table row naming it as parent,
    /// whatever its status. Exceptions are swallowed, so a failure part way leaves earlier
    /// deletions in place.
    /// </summary>
    private void DeleteTemplateItemRecords(TCTemplates item)
    {
        try
        {
            if(item is null) {return;}
            List<TCTemplates> childItems = item.Id == 0 ? item.Children.ToList() : _templatesTable.Rows.Where(row => row.parent == item.Id).ToList();
            
            if(childItems.Count != 0)
            {

                foreach (TCTemplates t in childItems)
                {
                    DeleteTemplateItemRecords(t);
                    // A saved child is deleted through the table row with its Id; an unsaved child
                    // is its own row.
                    TCTemplates record = t.Id == 0 ? t : _templatesTable.Rows.SingleOrDefault(row => row.Id == t.Id);
                    if (record != null)
                    {
                        _templatesTable.DeleteRow(record);
                    }
                }
                _templatesTable.DeleteRow(item);
            }
            else
            {
                TCTemplates record = item.Id == 0 ? item : _templatesTable.Rows.SingleOrDefault(row => row.Id == item.Id) ;
                if (record != null)
                {
                    _templatesTable.DeleteRow(record);
                }
            }
        }
        catch{ /*Nothing done unless debugging*/}
    }

    private void Move(TCTemplates source, TCTemplates dest)
    {
        // Ids are compared, so an item is not moved onto itself; with Id 0 on both sides, as for
        // an unsaved item and a root, nothing moves either.
        if (source.Id == dest.Id) { return; }
        // A cut item with children is not moved onto a level 4 node.
        if (dest.TreeLevel == 4 && source.Children.Count > 0) { return; }
        // The table row for the item is repointed too; an unsaved item is its own row.
        var sourceNode = source.Id == 0 ? source : _templatesTable.Rows.FirstOrDefault(temp => temp.Id == source.Id);
        if(sourceNode != null){ sourceNode.parent = dest.Id; }

        /* copied template*/
        source.parent = dest.Id;

        // Tree links change only when the item has a parent node with a child list; a node without
        // one keeps its place in the tree although its parent value has changed.
        if (source.ParentNode?.Children != null)
        {
            source.ParentNode.Children.Remove(source);
            source.ParentNode = dest;
            dest.AddChildItem(source);
        }
    }

    /// <summary>
    /// Copies a node and its subtree as new unsaved rows under destParent. Each copy is active and
    /// item type and takes the source's name, account, display account and job type. Copying stops
    /// below a copy that lands at TreeLevel 5. Errors are swallowed, leaving any copies already
    /// made.
    /// </summary>
    private void CopyItem(TCTemplates source, TCTemplates destParent)
    {
        if (source.Id == destParent.Id) { return; }
        try
        {
            TCTemplates newTemplate = _templatesTable.NewRow(true);
            newTemplate.parent = destParent.Id;
            newTemplate.TemplateType = (int)Enums.TemplateTypes.Items;
            newTemplate.ParentNode = destParent;
            newTemplate.DisplayName = source.DisplayName;
            newTemplate.AccountID = source.AccountID;
            newTemplate.DisplayAccount = source.DisplayAccount;
            newTemplate.Status = (int)Enums.TreeFilterStatus.Active;
            if (source.JobTypeId is not null) {newTemplate.JobTypeId = source.JobTypeId;}
            SetupContextMenuForTemplateItem(newTemplate);
            destParent.AddChildItem(newTemplate);
            // A copy placed at level 5 gets none of the source's children.
            if (newTemplate.TreeLevel == 5) { return; }
            
            foreach (TCTemplates child in source.Children)
            {
                CopyItem(child, newTemplate);
            }
        }
        catch (Exception)
        {/*Intentionally left blank*/}
    }

    /// <summary>
    /// Non-item templates get name checks and their children are always checked. Item templates get
    /// name checks, and then only leaves get the job type and account checks; items with children
    /// pass the check to their children instead.
    /// </summary>
    private void ValidateATemplate(TCTemplates ttv)
    {
        string templateName = ttv.DisplayName.Trim();
            
        if (ttv.TemplateType != (int)Enums.TemplateTypes.Items)
        {
            // With no name the Id is used in the message, so an unsaved template shows as 0.
            if (string.IsNullOrEmpty(templateName)) { ValidationErrors.Add(new VmValidateErrors{ MessageType = VmValidateErrors.MessageTypes.Error, Message = "The template: " + ttv.Id + " has a missing name", TtvItem = ttv }); }
            else
            {
                if (templateName.Length < 3) { ValidationErrors.Add(new VmValidateErrors { MessageType = VmValidateErrors.MessageTypes.Error, Message = "The template: " + ttv.DisplayName + " has a name less than 3 characters", TtvItem = ttv }); }
            }
            foreach (TCTemplates sub in ttv.Children) { ValidateATemplate(sub); }
        }

        if (ttv.TemplateType == (int)Enums.TemplateTypes.Items)
        {
            if (string.IsNullOrEmpty(templateName)) { ValidationErrors.Add(new VmValidateErrors{ MessageType = VmValidateErrors.MessageTypes.Error, Message = "The template: " + ttv.Id + " has a missing name", TtvItem = ttv }); }
            else
            {
                // Flags the placeholder name "Select New Name" left on an item.
                if (templateName == "Select New Name") { ValidationErrors.Add(new VmValidateErrors { MessageType = VmValidateErrors.MessageTypes.Error, Message = "The template: " + ttv.DisplayName + " has a bad name", TtvItem = ttv }); }
            }

            if (ttv.Children.Any() == false)
            {
                if (AppSettings.SysUseJobCosting)
                {
                    // A null job type is looked up as Id 0.
                    JobTypes jobType = JobTypeTable.Rows.FirstOrDefault(fd => fd.JobTypesId == ttv.JobTypeId.GetValueOrDefault());
                    if (jobType is not null && string.Equals(jobType.ActiveStatus, "I", StringComparison.OrdinalIgnoreCase))
                    {
                        ValidationErrors.Add(new VmValidateErrors { MessageType = VmValidateErrors.MessageTypes.Error, Message = "The template: " + ttv.DisplayName + " has a completed job type", TtvItem = ttv }); 
                    }
                }
                
                // A missing account (null) becomes -1 and is not reported; it counts as blank and
                // skips the account lookup.
                int accountId = ttv.AccountID ?? -1;
                // An account of 0 counts as missing, which is also what blocks a save.
                if (accountId == 0) { ValidationErrors.Add(new VmValidateErrors{ MessageType = VmValidateErrors.MessageTypes.Error, Message = "The template: " + ttv.DisplayName + " has a missing account number", TtvItem = ttv }); }
                else if (accountId != -1)
                {
                    // The account must exist in the loaded GL account data.
                    GLAccts glAcct = _glAcctData?.GetGlAcctsFromId(accountId);
                    if (glAcct is null) { ValidationErrors.Add(new VmValidateErrors { MessageType = VmValidateErrors.MessageTypes.Error, Message = "The template: " + ttv.DisplayName + " has a bad account number", TtvItem = ttv }); }
                    else
                    {
                        // A null RetiredAccount flag counts as not retired.
                        if (glAcct.RetiredAccount ?? false) { ValidationErrors.Add(new VmValidateErrors { MessageType = VmValidateErrors.MessageTypes.Error, Message = "The template: " + ttv.DisplayName + " has a retired account number", TtvItem = ttv }); }
                    }
                }
            }
            else
            {
                foreach (TCTemplates sub in ttv.Children) { ValidateATemplate(sub); }
            }
        }
    }
        
    /// <summary>
    /// Rebuilds the error list between a start and a finish entry, checking only the tree for the
    /// status being shown.
    /// </summary>
    private void ValidateTemplates()
    {
        ValidationErrors.Clear();
        ValidationErrors.Add(new VmValidateErrors{MessageType = VmValidateErrors.MessageTypes.Info, Message = "Examining Templates.." });
        if (TemplateTree is not null)
        {
            foreach (TCTemplates ttv in TemplateTree)
            {
                ValidateATemplate(ttv);
            }
        }
        
        ValidationErrors.Add(new VmValidateErrors{MessageType = VmValidateErrors.MessageTypes.Info, Message = "Finished" });
    }

    /// <summary>
    /// For each of the five top template types that no row has, adds one with a fixed name and
    /// parent 0. Runs on every load after the tree is built, so the rows come back while they
    /// remain unsaved.
    /// </summary>
    private void CreateDefaultTemplates()
    {
        try
        {
            if (_templatesTable.Rows.All(t => t.TemplateType != (int)Enums.TemplateTypes.Capital)) {NewTemplate(0, "Equipment Capital Outlay", Enums.TemplateTypes.Capital, null);}
            if (_templatesTable.Rows.All(t => t.TemplateType != (int)Enums.TemplateTypes.Direct)) {NewTemplate(0, "Direct Equipment", Enums.TemplateTypes.Direct, null);}
            if (_templatesTable.Rows.All(t => t.TemplateType != (int)Enums.TemplateTypes.Work)) {NewTemplate(0, "Work Orders", Enums.TemplateTypes.Work, null);}
            if (_templatesTable.Rows.All(t => t.TemplateType != (int)Enums.TemplateTypes.Training)) {NewTemplate(0, "Personal", Enums.TemplateTypes.Training, null);}
            if (_templatesTable.Rows.All(t => t.TemplateType != (int)Enums.TemplateTypes.Inventory)) {NewTemplate(0, "Direct Inventory", Enums.TemplateTypes.Inventory, null);}
        }
        catch{ /*Nothing done unless debugging*/}
    }

    private void NewTemplate(int parent, string name, Enums.TemplateTypes templateType, int?accountId)
    {
        // Returns only when the tree exists and is empty; with a null tree the comparison is false
        // and the template is still made.
        if (TemplateTree?.Count <= 0) { return; }
        TCTemplates newTemplate = _templatesTable.NewRow(true);
        newTemplate.parent = parent;
        newTemplate.TemplateType = (int) templateType;
        newTemplate.DisplayName = name;
        newTemplate.AccountID = accountId;
        newTemplate.Status = (int)Enums.TreeFilterStatus.Active;
        // With parent 0 this is the first row with Id 0, which after AddRootNodes is the active
        // root unless an earlier row also has Id 0.
        TCTemplates parentItem = _templatesTable.Rows.FirstOrDefault(par => par.Id == parent);
        newTemplate.ParentNode = parentItem;
        SetupContextMenuForTemplateItem(newTemplate);
        parentItem?.AddChildItem(newTemplate);
    }
        
    /// <summary>
    /// Only item templates get menu commands. One flag picks a single command to set; with no flags
    /// all three are set.
    /// </summary>
    private void SetupContextMenuForTemplateItem(TCTemplates item, bool justCopy = false, bool justPaste = false, bool justMove = false)
    {
        if (item.TemplateType != (int)Enums.TemplateTypes.Items) { return; }
        
        if (justMove) { item.MoveTemplateItem = CutTemplateItemCommand; }
        else if (justCopy) { item.CopyTemplateItem = CopyTemplateItemCommand; }
        else if (justPaste){ item.PasteTemplateItem = PasteTemplateItemCommand; }
        else
        {
            item.MoveTemplateItem = CutTemplateItemCommand;
            item.CopyTemplateItem = CopyTemplateItemCommand;
            item.PasteTemplateItem = PasteTemplateItemCommand;
        }
    }

    /// <summary>
    /// Links each row of flatItems to its parent and returns the roots. The lookup includes every
    /// saved row of any status plus unsaved rows of this status, so a parent of the other status is
    /// still found.
    /// </summary>
    private ObservableCollection<TCTemplates> BuildTreeAndReturnRootNodes(ICollection<TCTemplates> flatItems, int treeStatus)
    {
        ILookup<int, TCTemplates> lookup = _templatesTable.Rows.Where(wh => wh.Id != 0 || wh.Status == treeStatus).ToLookup(i => i.Id);
        
        foreach (TCTemplates item in flatItems)
        {

            if (item.parent == -1)
            {
                // Roots get only the paste command, so items can be pasted onto them but they
                // cannot be cut or copied.
                SetupContextMenuForTemplateItem(item, false, true, false);
                continue;
            }
            
            // A null parent value is looked up as 0; with several rows of Id 0 the first one is
            // used.
            TCTemplates parent  = lookup[item.parent.GetValueOrDefault()] .FirstOrDefault();
            if (parent is null) { continue; }
            item.ParentNode = parent;
            SetupContextMenuForTemplateItem(item);
            
            // Children are checked by reference before adding, so a rebuild or a second pass never
            // attaches the same item twice.
            if (parent.Children.All(an => !ReferenceEquals(an, item))) {parent.AddChildItem(item);}
            
            // When the parent has the other status, its ancestors are linked up to the root so the
            // item appears under its full path. Example: active 30 under inactive 20 under active
            // 10 attaches 20 under 10 and 10 under its parent, stopping at parent -1.
            if (parent.Status != treeStatus)
            {
                TCTemplates currentTemplate = parent;
                while (currentTemplate.parent != -1)
                {
                    parent = lookup[currentTemplate.parent.GetValueOrDefault()].FirstOrDefault();
                    if (parent is null) { break; }
                    currentTemplate.ParentNode = parent;
                    // Here the check is by Id, not by reference as above.
                    if (parent.Children.All(an => an.Id != currentTemplate.Id)) { parent.AddChildItem(currentTemplate); }
                    currentTemplate = parent;
                }
            }
        }

        // The roots for this status are the rows in flatItems with parent -1.
        return new ObservableCollection<TCTemplates>(flatItems.Where(i => i.parent == -1));
    }

    /// <summary>
    /// Tree links and UI state live on the row objects, so every row is reset before the tree for
    /// the given status is built from the rows with that status.
    /// </summary>
    public void RebuildTemplateTree(int treeStatus)
    {
        TemplateTree?.Clear();
        
        foreach(TCTemplates template in _templatesTable.Rows)
        {
            template.ParentNode = null;
            template.Children.Clear();
            template.IsExpanded = false;
            template.IsSelected = false;
        }
        
        TemplateTree = BuildTreeAndReturnRootNodes(_templatesTable.Rows.Where(wh => wh.Status == treeStatus).ToList(), treeStatus);
        ValidationErrors.Clear();
    }

    private void AddRootNodes()
    {
        // Both roots are client side rows with Id 0 and status unmodified, so the pending changes
        // checks never count them.
        var builtInTemplates = new TCTemplates { DisplayName = "Active Timecard Templates", Id = 0, parent = -1, Status = (int)Enums.TreeFilterStatus.Active, TemplateType = (int)Enums.TemplateTypes.Items, IsExpanded = true, IsSelected = false, WahooModified = WahooRecordStatus.Unmodified };
        _templatesTable.Rows.Add(builtInTemplates);
        var customTemplates = new TCTemplates { DisplayName = "Inactive Timecard Templates", Id = 0, parent = -1, Status =(int)Enums.TreeFilterStatus.Inactive, TemplateType = (int)Enums.TemplateTypes.Items, IsExpanded = true, IsSelected = false, WahooModified = WahooRecordStatus.Unmodified };
        _templatesTable.Rows.Add(customTemplates);
    }
        
    /// <summary>
    /// Only saved rows (Id != 0) count as changes here. Yes saves; No discards by rereading the
    /// table, adding the roots again and rebuilding; any other result just clears the selection.
    /// </summary>
    public async Task CheckForModifications(int treeStatus)
    {
        if (_templatesTable.Rows.Any(wh => wh.HasPendingChanges() == true && wh.Id != 0))
        {
            switch (WpfMessageBox.Show(WpfWindow, "There are unsaved template changes. Would you like to save?" + Environment.NewLine + Environment.NewLine + "Answering no will cancel your current changes.", "Unsaved Changes", MessageBoxButton.YesNo, MessageBoxImage.Question))
            {
                case MessageBoxResult.Yes:
                    await SaveTemplateItemAsync(null);
                    SelectedTemplate = null;
                    break;
                case MessageBoxResult.No:
                    // The tree is dropped before the reread so it does not show rows that are
                    // being replaced.
                    TemplateTree = null;
                    await _templatesTable.RefreshTable();
                    AddRootNodes();
                    RebuildTemplateTree(treeStatus);
                    SelectedTemplate = null;
                    break;
                default:
                    SelectedTemplate = null;
                    break;
            }
        }
    }
    
    /// <summary>
    /// The order matters: job types and templates are read with change notices suppressed, roots
    /// are added after the read, GL accounts are loaded before validation can use them, and
    /// defaults are created only once the tree exists.
    /// </summary>
    public override async Task OnLoadedAsync(object passed)
    {
        try
        {
            ShowBusy("Loading Templates");
            await base.OnLoadedAsync(passed);
            RefreshUserSecurityRights(MenuId.Templates);
            SelectedTemplate = null;
            OnPropertyChanged(nameof(HasSelectedItem));
            OnPropertyChanged(nameof(IsJobTypeActive));
            
            WahooTableConfiguration(JobTypeTable);
            JobTypeTable.Rows.SuppressChangeNotifications = true;
            await JobTypeTable.PrepareWahooQueryAndReadResults("SELECT * FROM JobTypes ORDER BY ActiveStatus, Name");
            JobTypeTable.Rows.SuppressChangeNotifications = false;
            // Added after the read, so the blank row is always the last one.
            JobTypeTable.Rows.Add(new JobTypes());

            WahooTableConfiguration(_templatesTable);
            _templatesTable.Rows.SuppressChangeNotifications = true;
            await _templatesTable.PrepareWahooQueryAndReadResults("select * from TCTemplates order by DisplayName");
            _templatesTable.Rows.SuppressChangeNotifications = false;
            AddRootNodes();
            
            if (_glAcctData != null) { await _glAcctData.LoadDataAsync(WahooConnection); }

            RebuildTemplateTree((int)Enums.TreeFilterStatus.Active);
            CreateDefaultTemplates();
            // Account pickers exclude retired accounts.
            FilteredSettings = new FilterSettings { ExcludeRetired = true };
            AccountControlSet = _glAcctData?.AccountCtrlSettings;
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "Unable to load Timecard Templates.");
            WpfMessageBox.Show(WpfWindow, "Unable to load Timecard Templates.", "Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
        }
        finally
        {
            HideBusy();
        }
    }

    public override async Task<bool> OnClosingAsync()
    {
        // The base check runs first; the unsaved-changes prompt appears only if it allows closing.
        bool canClose = await base.OnClosingAsync();
        if (canClose == true)
        {
            // Unsaved items count too; only the unsaved top templates CreateDefaultTemplates makes
            // again on every load are left out.
            if (_templatesTable.Rows.Any(t => t.HasPendingChanges() == true && (t.Id != 0 || t.TemplateType == (int)Enums.TemplateTypes.Items)))
            {
                if (WpfMessageBox.Show(WpfWindow, "There are unsaved changes on this record. Are you sure you want to close the window?", "Unsaved Changes", MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes) { return false; }
            }
        }

        return canClose;
    }

    /// <summary>
    /// Moves the IsSelected flag from the old node to the new one.
    /// </summary>
    partial void OnSelectedTemplateChanged(TCTemplates oldValue, TCTemplates newValue)
    {
        if(newValue != null) { newValue.IsSelected = true; }
        if (oldValue != null) { oldValue.IsSelected = false; }
    }
}
