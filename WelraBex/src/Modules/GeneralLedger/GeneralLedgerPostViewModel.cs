/*
 * Runs the general ledger posting screen. It loads a journal for a source of entry (SOE) and
 * builds the editor panel and grid columns from that SOE's field definitions. It also adds or
 * removes account-specific editors as the selected transaction changes, checks transactions before
 * saving, and commits journals that balance. OnLoadedAsync loads account data and lookup tables.
 * OnLoadJournalAsync reads the SOE field rows into _glSoeRfTable and fills ControlList before
 * handing off to the base load. OnCurrentItemChangedAsync then keeps the account-specific editors
 * in step, and OnSaveChangesAsync reads _glSoeRfTable again for required fields. OnCommitAsync
 * finishes by unloading, which resets ControlList, _prevAcctContent and the grid columns for the
 * next load.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using CogUiFramework;
using CogUiFramework.CogUiBase;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CogUiFramework.Converters;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using WelraBex.Common;
using WelraBex.Controls;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.Converters;
using Galteza.Data.Tables;
using Syncfusion.UI.Xaml.Grid;
using Syncfusion.Windows.Shared;
using Syncfusion.Windows.Controls.Input;
using WahooORM;

namespace WelraBex.Modules.GeneralLedger;

public partial class GeneralLedgerPostViewModel : CogPostBaseViewModel
{
    /// <summary>
    /// Set only by the DI constructor, so it is null when the parameterless constructor is used
    /// alone; every use therefore goes through the null-conditional operator.
    /// </summary>
    private readonly ILogger<GeneralLedgerPostViewModel> _logger;

    #region Binding Properties

    /// <summary>
    /// Assigned in OnLoadedAsync, after the account data has been loaded.
    /// </summary>
    [ObservableProperty]
    private AccountControlSettings? _accountControlSet;
    
    /// <summary>
    /// Given its default values by the parameterless constructor, which runs on both construction
    /// paths.
    /// </summary>
    [ObservableProperty]
    private FilterSettings? _filteredSettings;

    /// <summary>
    /// True only while the loaded SOE is BGA or BGT. It switches the Amount editor to the Budget
    /// property and changes which duplicate-field check applies at load.
    /// </summary>
    [ObservableProperty]
    private bool _isBudgetSoe;

    /// <summary>
    /// Holds the editors shown for the current journal. Amount and Description always come first,
    /// then the SOE fields by DisplaySeq. Account-specific editors carry their content code in Tag,
    /// while all others have a null Tag, and that is how AddRemoveAdditionalFieldsFromAccount tells
    /// them apart.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<HeaderedContentControl> _controlList = new();

    #endregion

    /// <summary>
    /// The INV Code dropdown binds to this table through the path string "InventoryTable.Rows", so
    /// a rename would not be caught by the compiler. The rows are filled on load with active
    /// inventory only.
    /// </summary>
    public WahooTable<Inventor> InventoryTable { get; set; } = new();
    /// <summary>
    /// Filled on load with equipment rows that have no disposal date.
    /// </summary>
    public WahooTable<Equipmen> EquipmentTable { get; set; } = new();

    /// <summary>
    /// Holds the added-field definitions of the loaded SOE. It is refilled on each journal load and
    /// read again at save time for the Required checks.
    /// </summary>
    private readonly WahooTable<GLsoeRf> _glSoeRfTable = new();
    /// <summary>
    /// Holds the content code handled by the last account-field update. It is reset to empty on
    /// construction and on unload, and it lets unchanged content skip the rebuild.
    /// </summary>
    private string _prevAcctContent = string.Empty;
    
    /// <summary>
    /// Chains to the parameterless constructor first, so the filter defaults and button setting are
    /// in place before the injected services are stored.
    /// </summary>
    public GeneralLedgerPostViewModel(ILogger<GeneralLedgerPostViewModel> logger, GlAcctData pglAcctData) : this()
    {
        _logger = logger;
        _glAcctData = pglAcctData;
    }

    public GeneralLedgerPostViewModel()
    {
        FilteredSettings = new FilterSettings
        {
            ExcludeRetired = true,
            ValidAccountTypes = "RELAXF"
        };
        
        ShowDocManagementButton = false;
    }
    
    /// <summary>
    /// The RelayCommand attribute generates a command from this method. The account control is
    /// forced to push its pending edit into the record first, so the command that follows sees the
    /// value the user just typed.
    /// </summary>
    [RelayCommand]
    private void KeyboardShortcut(string command)
    {
        (WpfWindow as GeneralLedgerPostWindow)?.AcctControl.ForceRecordUpdate();
        
        // Uppercasing makes the match case-insensitive, for example "alt+s" still saves. Any
        // string not listed does nothing.
        switch (command.ToUpper())
        {
            case "ALT+I": // Commit
                CommitCommand.Execute(null);
                break;
            case "ALT+S": // Save
                SaveChangesCommand.Execute(null);
                break;
            case "ALT+N": // New
                AddCommand.Execute(null);
                break;
            case "ALT+C": // Cancel
                CancelAddCommand.Execute(null);
                break;
            case "ALT+D": // Delete
                DeleteCommand.Execute(null);
                break;
            case "ALT+U": // Unload
                UnloadJournalCommand.Execute(null);
                break;
            case "ALT+P": // Print Report
                PrintReportCommand.Execute(null);
                break;
            case "ALT+T": // Delete All
                DeleteAllCommand.Execute(null);
                break;
            case "ALT+HOME": // First
                FirstCommand.Execute(null);
                break;
            case "ALT+LEFT": // Previous
                PreviousCommand.Execute(null);
                break;
            case "ALT+RIGHT": // Next
                NextCommand.Execute(null);
                break;
            case "ALT+END": // Last
                LastCommand.Execute(null);
                break;
        }
    }
    
    /// <summary>
    /// Source is set to the view model itself, so each path resolves against it whatever the
    /// control's DataContext is. The PropertyChanged trigger writes every keystroke straight to the
    /// record.
    /// </summary>
    private Binding? CreateBinding(string bindingPath, BindingMode bindMode = BindingMode.TwoWay, IValueConverter? converter = null, object? targetNullVal = null)
    {
        var binding = new Binding(bindingPath)
        {
            Mode = bindMode,
            Source = this,
            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
        };

        // Callers pass "" here so that a null source value shows as an empty box instead of the
        // control's own default.
        if (targetNullVal != null)
        {
            binding.TargetNullValue = targetNullVal;
        }

        if (converter != null)
        {
            binding.Converter = converter;
        }

        return binding;
    }

    /// <summary>
    /// Repopulates Dynamic Fields per the newly selected Account.
    /// </summary>
    public void AddRemoveAdditionalFieldsFromAccount()
    {
        try
        {
            // If _glAcctData is null, account is null, the content code stays null, and only the
            // clean-up steps below can act.
            var account = _glAcctData?.GetGlAcctsFromId(CurrentItem?.AcctId);

            var parentAccount = account;
            string? acctContent = null;
            // Walks up the parent chain to the first account with a non-empty content code, so a
            // child inherits its ancestor's code. For example, an account with no code under a
            // parent marked INV is treated as INV. If no ancestor has a code, acctContent ends as
            // null.
            while (parentAccount != null && string.IsNullOrEmpty(acctContent))
            {
                acctContent = parentAccount.AcctContent;
                parentAccount = parentAccount.Parent;
            }
            
            // For these three codes, EquNbr is kept equal to the selected account's own Acct6
            // segment. The compare ignores case, so a value differing only by case is not
            // overwritten. This runs before the early return, so it happens even when the content
            // code has not changed.
            if (string.Equals(acctContent, "DEE", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(acctContent, "DFE", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(acctContent, "ECO", StringComparison.OrdinalIgnoreCase))
            {
                if (account != null)
                {
                    if (!string.Equals(CurrentItem?.EquNbr, account.Acct6, StringComparison.OrdinalIgnoreCase))
                    {
                        if (CurrentItem != null)
                        {
                            CurrentItem.EquNbr = account.Acct6;
                        }
                    }
                }
            }

            // Stops when the content code is the same as last time, so moving between transactions
            // on similar accounts keeps the existing editors. Because "" is not equal to null, the
            // first call after an unload with a code-less account still falls through once and
            // stores null.
            if (string.Equals(_prevAcctContent, acctContent, StringComparison.OrdinalIgnoreCase)) return;

            
            // Takes a snapshot with ToList so that removing from ControlList does not change the
            // sequence being looped over. Only tagged, account-specific editors are considered.
            var additionalControls =
                ControlList.Where(wh => wh.Tag != null).ToList();
            for (var i = 0; i < additionalControls.Count; i++)
            {
                var additionalControl = additionalControls[i];
                
                // Editors tagged with the new content code are kept, and every other tagged editor
                // is removed.
                if (additionalControl.Tag is not string tag 
                    || string.Equals(tag, acctContent, StringComparison.OrdinalIgnoreCase)) continue;
                
                ControlList.Remove(additionalControl);
            }

            // Moving from an equipment-type account to any other code clears EquNbr. The value is
            // kept when the grid has an EquNbr column, which OnLoadJournalAsync adds only when the
            // SOE defines EquNbr as one of its own fields.
            if (string.Equals(_prevAcctContent, "DEE", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(_prevAcctContent, "DFE", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(_prevAcctContent, "ECO", StringComparison.OrdinalIgnoreCase))
            {
                if (!string.Equals(acctContent, "DEE", StringComparison.OrdinalIgnoreCase) &&
                    !string.Equals(acctContent, "DFE", StringComparison.OrdinalIgnoreCase) &&
                    !string.Equals(acctContent, "ECO", StringComparison.OrdinalIgnoreCase))
                {
                    var transactionGrid = (WpfWindow as GeneralLedgerPostWindow)?.TransactionsGrid;
                    if (transactionGrid?.Columns is { } && transactionGrid.Columns.All(al =>
                            !string.Equals(al.MappingName, "EquNbr", StringComparison.OrdinalIgnoreCase)))
                    {
                        if (CurrentItem != null)
                        {
                            CurrentItem.EquNbr = null;
                        }
                    }
                }
            }

            // Moving away from INV clears InvCode and Qty separately. Each is cleared only when
            // the SOE has not added it as a grid column of its own.
            if (string.Equals(_prevAcctContent, "INV", StringComparison.OrdinalIgnoreCase) &&
                !string.Equals(acctContent, "INV", StringComparison.OrdinalIgnoreCase))
            {
                var transactionGrid = (WpfWindow as GeneralLedgerPostWindow)?.TransactionsGrid;
                if (transactionGrid?.Columns is { })
                {
                    if (transactionGrid.Columns.All(al =>
                            !string.Equals(al.MappingName, "InvCode", StringComparison.OrdinalIgnoreCase)))
                    {
                        if (CurrentItem != null)
                        {
                            CurrentItem.InvCode = null;
                        }
                    }

                    if (transactionGrid.Columns.All(al =>
                            !string.Equals(al.MappingName, "Qty", StringComparison.OrdinalIgnoreCase)))
                    {
                        if (CurrentItem != null)
                        {
                            CurrentItem.Qty = null;
                        }
                    }
                }
            }

            // Builds the INV Code and Quantity editors tagged with the content code, so that the
            // removal loop above finds them on the next account change.
            if (string.Equals(acctContent, "INV", StringComparison.OrdinalIgnoreCase))
            {
                var invCodeControl = new HeaderedContentControl
                {
                    Header = "INV Code",
                    Width = 300.0,
                    Tag = acctContent,
                    Style = WpfWindow.FindResource("GLPostHeaderedContentControl") as Style
                };
                
                // Code is the value member, so picking a row writes that row's Code string into
                // CurrentItem.InvCode.
                var invCodeMddc = new SfMultiColumnDropDownControl
                {
                    ValueMember = "Code",
                    DisplayMember = "Code",
                    AutoGenerateColumns = false
                };
                invCodeMddc.Columns.Add(new GridTextColumn { MappingName = "Code" });
                invCodeMddc.Columns.Add(new GridTextColumn { MappingName = "Description" });
                invCodeMddc.SetResourceReference(FrameworkElement.MinHeightProperty, "MinTextBoxHeight");
                // One-way, because the dropdown only reads the inventory rows and never writes
                // back to the table.
                invCodeMddc.SetBinding(SfMultiColumnDropDownControl.ItemsSourceProperty, CreateBinding("InventoryTable.Rows", BindingMode.OneWay));
                invCodeMddc.SetBinding(SfMultiColumnDropDownControl.SelectedValueProperty, CreateBinding("CurrentItem.InvCode"));
                // The editor is read-only whenever CanChangeItem is false, through the inverting
                // converter. Every editor built in this file uses the same pattern.
                invCodeMddc.SetBinding(TextBoxBase.IsReadOnlyProperty, CreateBinding("CanChangeItem", BindingMode.OneWay, new BooleanInverterConvertor()));
                invCodeControl.Content = invCodeMddc;
                
                var quantityControl = new HeaderedContentControl
                {
                    Header = "Quantity",
                    Width = 300.0,
                    Tag = acctContent,
                    Style = WpfWindow.FindResource("GLPostHeaderedContentControl") as Style
                };
                
                // The null option lets Qty stay null until the user enters a value, and the save
                // check reports a null Qty as missing.
                var qtyDtb = new DoubleTextBox { UseNullOption = true, NullValue = null };
                qtyDtb.SetResourceReference(FrameworkElement.MinHeightProperty, "MinTextBoxHeight");
                qtyDtb.SetBinding(DoubleTextBox.ValueProperty, CreateBinding("CurrentItem.Qty", BindingMode.TwoWay, null, ""));
                qtyDtb.SetBinding(TextBoxBase.IsReadOnlyProperty, CreateBinding("CanChangeItem", BindingMode.OneWay, new BooleanInverterConvertor()));
                quantityControl.Content = qtyDtb;

                // Inserting at indexes 2 and 3 places these editors right after Amount and
                // Description, which journal load always adds as the first two entries.
                ControlList.Insert(2, invCodeControl);
                ControlList.Insert(3, quantityControl);
            }
            
            // Set the previous account content to the new acct content
            _prevAcctContent = acctContent;
        }
        catch (Exception ex)
        {
            // Errors are handled here, so OnCurrentItemChangedAsync still goes on to call the base
            // handler.
            _logger?.LogError(ex, "There was an issue generating the additional fields for the selected account.");
            WpfMessageBox.Show(WpfWindow, "There was an issue generating the additional fields for the selected account. Please try again.",
                "Field Generation Error", icon: MessageBoxImage.Error, ex: ex);
            HideBusy(true);
        }
    }
    
    /// <summary>
    /// Rejects the request by returning false, usually after showing a message. Only after every
    /// check passes does it rebuild the editors and grid columns, call the base load, and select
    /// the first transaction.
    /// </summary>
    public override async Task<bool> OnLoadJournalAsync(bool isDuplicate, bool isPending, string soeToLoad)
    {
        try
        {
            // If no journal number or SOE selected then return
            if (string.IsNullOrEmpty(SelectedJournalNumber) || string.IsNullOrEmpty(soeToLoad))
            {
                // A missing journal number or SOE returns false without any message.
                return false;
            }
            
            // If the number is not a valid number, show error
            if (!string.Equals(SelectedJournalNumber, "Next Journal", StringComparison.OrdinalIgnoreCase) && 
                SelectedJournalNumber.Any(c => !char.IsDigit(c)))
            {
                // Reached when the text is neither the literal "Next Journal" nor all digits. For
                // example, "12a" fails, and so does "-5", because '-' is not a digit.
                WpfMessageBox.Show(WpfWindow, "The journal number given is not valid. Enter a valid journal number and try again.",
                    "Journal Number Invalid");
                return false;
            }
            
            // If the user has allowed non sequential journals then skip this check
            if (!AppSettings.SysAllowNonSequentialJournals)
            {
                // Check to confirm that the number entered is for the next journal
                var nextAvailableJournalNumber = await WahooConnection.ExecuteScalerAsync<int>(
                    $"SELECT MAX(JrnlNbr) + 1 FROM GLTrans WHERE SOE='{soeToLoad.Replace("'", "''")}'");

                // The next free number is the SOE's highest JrnlNbr plus one, so if the highest is
                // 41, the next is 42.
                var selectedJournalNbrInt = SafeConverters.SafeConvertStringToInt(SelectedJournalNumber);
            
                if (!string.Equals(SelectedJournalNumber, "Next Journal", StringComparison.OrdinalIgnoreCase) 
                    && selectedJournalNbrInt != nextAvailableJournalNumber)
                {
                    // Continuing the example, entering 43 is rejected because it skips ahead.
                    // Entering 40 is accepted only when 40 is already listed in
                    // JournalNumberTable, that is, when it opens an existing journal.
                    if (selectedJournalNbrInt > nextAvailableJournalNumber ||
                        (selectedJournalNbrInt < nextAvailableJournalNumber && JournalNumberTable.Rows.All(al => !string.Equals(al.DisplayJournalNbr, SelectedJournalNumber, StringComparison.OrdinalIgnoreCase))))
                    {
                        WpfMessageBox.Show(WpfWindow,
                            "You have entered a new journal number that is not next sequentially. Enter a valid journal number and try again.",
                            "Journal Number Invalid");
                        return false;
                    }
                }
            }
            
            // A duplicate needs a source journal. An explicit target number must not already exist
            // in GLTrans, and a set effective date must pass the fiscal-date check.
            if (isDuplicate)
            {
                if (string.IsNullOrEmpty(SelectedSourceJournal))
                {
                    WpfMessageBox.Show(WpfWindow, "No journal number selected to duplicate. Enter a valid journal number and try again.",
                        "No Source Journal Number");
                    return false;
                }
                
                if (!string.Equals(SelectedJournalNumber, "Next Journal", StringComparison.OrdinalIgnoreCase))
                {
                    // Check to confirm that the number entered is not in use
                    var journalNbrIdVal = await WahooConnection.ExecuteScalerAsync<int?>(
                        $"SELECT TOP 1 TransactionId FROM GLTrans WHERE SOE='{SelectedSoe?.Replace("'", "''")}' AND JrnlNbr={SelectedJournalNumber}");
                    
                    // A non-null TransactionId means at least one transaction already uses this
                    // number.
                    if (journalNbrIdVal != null)
                    {
                        WpfMessageBox.Show(WpfWindow,
                            "The duplicate journal number already exists. Enter a valid journal number that is not in use and try again.",
                            "Duplicate Journal Number In Use");
                        return false;
                    }
                }
                
                // Check if the effective date is set before the current fiscal start date
                if (EffDate != null)
                {
                    // BeforeFiscalYear, BeforeLastReconciliation and Error all reject the date;
                    // any other result lets the duplicate go ahead.
                    var resultEffDate = StaticCode.ValidateEffDate(EffDate.Value);
                    if (resultEffDate == StaticCode.DateCheckResult.BeforeFiscalYear ||
                        resultEffDate == StaticCode.DateCheckResult.BeforeLastReconciliation ||
                        resultEffDate == StaticCode.DateCheckResult.Error)
                    {
                        WpfMessageBox.Show(WpfWindow,
                            "The given effective date is set before the current fiscal start date. New journals must be dated after the fiscal start date.",
                            "Before Fiscal Start Date");
                        HideBusy(false);
                        return false;
                    }
                }
            }

            // Users without edit rights may only open numbers already listed in
            // JournalNumberTable. Both "Next Journal" and unknown numbers are refused.
            if (!UserCanEdit)
            {
                // Filter only journal numbers so the current user can only view (not edit)
                if (string.Equals(SelectedJournalNumber, "Next Journal", StringComparison.OrdinalIgnoreCase) ||
                    JournalNumberTable.Rows.All(al => !string.Equals(al.DisplayJournalNbr, SelectedJournalNumber, StringComparison.OrdinalIgnoreCase)))
                {
                    WpfMessageBox.Show(WpfWindow,
                        "You do not have permission to create a new journal. You may only view existing journals.",
                        "Missing Permissions");
                    return false;
                }
            }

            // Cleared before the rebuild. Any check that fails from here on returns with an empty
            // editor panel.
            ControlList.Clear();

            // Null when the window is not a GeneralLedgerPostWindow, which is why each grid step
            // below uses the null-conditional operator.
            var transactionGrid = (WpfWindow as GeneralLedgerPostWindow)?.TransactionsGrid;

            // Reset on every load, so a budget journal loaded earlier does not carry over.
            IsBudgetSoe = false;
            if (string.Equals(soeToLoad, "BGA", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(soeToLoad, "BGT", StringComparison.OrdinalIgnoreCase))
            {
                IsBudgetSoe = true;
                
                // Replaces the Amount column with a numeric column headed Amount but mapped to
                // Budget. Index 2 is the Amount column's slot in the default layout set on unload
                // (Line, Description, Amount, Account, EffDate).
                var amountColumn = transactionGrid?.Columns.FirstOrDefault(fd =>
                    string.Equals(fd.MappingName, "Amount", StringComparison.OrdinalIgnoreCase));
                if (amountColumn != null)
                {
                    transactionGrid?.Columns.Remove(amountColumn);
                    
                    transactionGrid?.Columns.Insert(2, new GridNumericColumn { HeaderText = "Amount", MappingName = "Budget" });
                }
            }
            
            // Load the additional fields of the SOE
            await _glSoeRfTable.PrepareWahooQueryAndReadResults(
                $"SELECT * FROM GLsoeRf WHERE SOE='{soeToLoad.Replace("'", "''")}'");

            // Amount (or Budget) and Description always get fixed editors, so an SOE field mapped
            // to the same property is refused. A budget SOE is checked only for Budget, and any
            // other SOE only for Amount.
            if (IsBudgetSoe)
            {
                if (_glSoeRfTable.Rows.FirstOrDefault(fd => string.Equals(fd.RelField, "Budget", StringComparison.OrdinalIgnoreCase)) != null)
                {
                    WpfMessageBox.Show(WpfWindow,
                        "There is already a field assigned to the Budget field. " + Environment.NewLine +
                        "Go to the Source of Entry menu item and remove any additional Budget fields.",
                        "Multiple Budget Fields");
                    return false;
                }
            }
            else if (_glSoeRfTable.Rows.FirstOrDefault(fd => string.Equals(fd.RelField, "Amount", StringComparison.OrdinalIgnoreCase)) != null)
            {
                WpfMessageBox.Show(WpfWindow,
                    "There is already a field assigned to the Amount field. " + Environment.NewLine +
                    "Go to the Source of Entry menu item and remove any additional Amount fields.",
                    "Multiple Amount Fields");
                return false;
            }
            
            if (_glSoeRfTable.Rows.FirstOrDefault(fd => string.Equals(fd.RelField, "Description", StringComparison.OrdinalIgnoreCase)) != null)
            {
                WpfMessageBox.Show(WpfWindow,
                    "There is already a field assigned to the Description field. " + Environment.NewLine +
                    "Go to the Source of Entry menu item and remove any additional Description fields.",
                    "Multiple Description Fields");
                return false;
            }

            // Any property used by two or more SOE fields stops the load. GroupBy uses the default
            // string comparer, so "Memo" and "memo" count as different keys.
            foreach (var group in _glSoeRfTable.Rows.GroupBy(gb => gb.RelField))
            {
                if (group.Count() > 1)
                {
                    WpfMessageBox.Show(WpfWindow,
                        $"Two or more added fields are assigned to the {group.Key} field. {Environment.NewLine}" +
                        "Go to the Source of Entry menu item make sure each added field is assigned to a unique database field.",
                        "Multiple Identical Fields");
                    return false;
                }
            }

            // Add the default Amount and Description controls
            var amountContentControl = new HeaderedContentControl
            {
                Header = "Amount",
                Width = 300.0,
                Style = WpfWindow.FindResource("GLPostHeaderedContentControl") as Style
            };
            // Fixed to two decimal places, with the null option so that an empty box keeps the
            // bound value null.
            var amountValueTextBox = new CogCurrencyTextBox
            {
                MinimumNumberDecimalDigits = 2,
                MaximumNumberDecimalDigits = 2,
                MaxLength = 17,
                UseNullOption = true,
                NullValue = null
            };
            amountValueTextBox.SetResourceReference(FrameworkElement.MinHeightProperty, "MinTextBoxHeight");
            // Binds to Budget for BGA and BGT journals and to Amount for all others, which matches
            // the column swap made above.
            amountValueTextBox.SetBinding(DoubleTextBox.ValueProperty, IsBudgetSoe
                ? CreateBinding("CurrentItem.Budget", BindingMode.TwoWay, null, "")
                : CreateBinding("CurrentItem.Amount", BindingMode.TwoWay, null, ""));
            amountValueTextBox.SetBinding(TextBoxBase.IsReadOnlyProperty, CreateBinding("CanChangeItem", BindingMode.OneWay, new BooleanInverterConvertor()));
            amountContentControl.Content = amountValueTextBox;
            // Amount is added first and Description second, and the INV editors are inserted after
            // them at indexes 2 and 3.
            ControlList.Add(amountContentControl);
            
            var descContentControl = new HeaderedContentControl
            {
                Header = "Description",
                Width = 300.0,
                Style = WpfWindow.FindResource("GLPostHeaderedContentControl") as Style
            };
            var descValueTextBox = new SfTextBoxExt { VerticalContentAlignment = VerticalAlignment.Center };
            descValueTextBox.SetResourceReference(FrameworkElement.MinHeightProperty, "MinTextBoxHeight");
            descValueTextBox.SetBinding(TextBox.TextProperty, CreateBinding("CurrentItem.Description"));
            descValueTextBox.SetBinding(TextBoxBase.IsReadOnlyProperty, CreateBinding("CanChangeItem", BindingMode.OneWay, new BooleanInverterConvertor()));
            descContentControl.Content = descValueTextBox;
            ControlList.Add(descContentControl);
            
            // SOE fields are added in DisplaySeq order after the two fixed editors.
            foreach (var glsoeField in _glSoeRfTable.Rows.OrderBy(ob => ob.DisplaySeq))
            {
                var controlContainer = new HeaderedContentControl
                {
                    Header = glsoeField.Caption,
                    Width = 300.0,
                    Style = WpfWindow.FindResource("GLPostHeaderedContentControl") as Style
                };
                
                // The field's property type is looked up on Post by its exact, case-sensitive
                // name. When no property matches, type is null, no branch applies, and an empty
                // container with no grid column is still added.
                var type = typeof(Post).GetProperty(glsoeField.RelField)?.PropertyType;
                if (type == typeof(string))
                {
                    // A Memo field gets a two-line MemoBox limited to 2000 characters. Other
                    // strings get a plain one-line text box.
                    if (string.Equals(glsoeField.RelField, "Memo", StringComparison.OrdinalIgnoreCase))
                    {
                        var valueTextBox = new MemoBox
                        {
                            VerticalContentAlignment = VerticalAlignment.Center,
                            MinLines = 2,
                            MaxLines = 2,
                            MaxLength = 2000,
                            WindowHeader = "Transaction Memo"
                        };
                        valueTextBox.SetResourceReference(FrameworkElement.MinHeightProperty, "MinTextBoxHeight");
                        valueTextBox.SetBinding(TextBox.TextProperty, CreateBinding($"CurrentItem.{glsoeField.RelField}"));
                        valueTextBox.SetBinding(TextBoxBase.IsReadOnlyProperty, CreateBinding("CanChangeItem", BindingMode.OneWay, new BooleanInverterConvertor()));
                        controlContainer.Content = valueTextBox;
                        
                        // Create transaction grid column
                        transactionGrid?.Columns.Add(new GridTextColumn
                        {
                            HeaderText = glsoeField.Caption,
                            MappingName = glsoeField.RelField
                        });
                    }
                    else
                    {
                        var valueTextBox = new SfTextBoxExt { VerticalContentAlignment = VerticalAlignment.Center };
                        valueTextBox.SetResourceReference(FrameworkElement.MinHeightProperty, "MinTextBoxHeight");
                        valueTextBox.SetBinding(TextBox.TextProperty, CreateBinding($"CurrentItem.{glsoeField.RelField}"));
                        valueTextBox.SetBinding(TextBoxBase.IsReadOnlyProperty, CreateBinding("CanChangeItem", BindingMode.OneWay, new BooleanInverterConvertor()));
                        controlContainer.Content = valueTextBox;
                        
                        // Create transaction grid column
                        transactionGrid?.Columns.Add(new GridTextColumn
                        {
                            HeaderText = glsoeField.Caption,
                            MappingName = glsoeField.RelField
                        });
                    }
                }
                else if (type == typeof(decimal) || type == typeof(decimal?))
                {
                    // Decimal fields use a nullable numeric box and a numeric grid column.
                    var numericRight = new DoubleTextBox { UseNullOption = true, NullValue = null };
                    numericRight.SetResourceReference(FrameworkElement.MinHeightProperty, "MinTextBoxHeight");
                    numericRight.SetBinding(DoubleTextBox.ValueProperty, CreateBinding($"CurrentItem.{glsoeField.RelField}", BindingMode.TwoWay, null, ""));
                    numericRight.SetBinding(TextBoxBase.IsReadOnlyProperty, CreateBinding("CanChangeItem", BindingMode.OneWay, new BooleanInverterConvertor()));
                    controlContainer.Content = numericRight;
                    
                    // Create transaction grid column
                    transactionGrid?.Columns.Add(new GridNumericColumn
                    {
                        HeaderText = glsoeField.Caption,
                        MappingName = glsoeField.RelField
                    });
                }
                else if (type == typeof(DateTime) || type == typeof(DateTime?))
                {
                    // The date range is limited to 1900 through 2099, and an empty date stays
                    // null.
                    var dateTimeEdit = new DateTimeEdit
                    {
                        CustomPattern = "MM/dd/yyyy",
                        NoneDateText = string.Empty,
                        CanEdit = false,
                        EnableBackspaceKey = true,
                        EnableDeleteKey = true,
                        EnableMouseWheelEdit = false,
                        IsEmptyDateEnabled = true,
                        NullValue = null,
                        ShowMaskOnNullValue = true,
                        SelectWholeContent = true,
                        EnableAlphaKeyNavigation = true,
                        IsVisibleRepeatButton = false,
                        Pattern = DateTimePattern.ShortDate,
                        MinDateTime = new DateTime(1900, 01, 01),
                        MaxDateTime = new DateTime(2099, 01, 01)
                    };
                    dateTimeEdit.SetResourceReference(FrameworkElement.MinHeightProperty, "MinTextBoxHeight");
                    dateTimeEdit.SetBinding(DateTimeEdit.DateTimeProperty,
                        CreateBinding($"CurrentItem.{glsoeField.RelField}"));
                    dateTimeEdit.SetBinding(TextBoxBase.IsReadOnlyProperty, CreateBinding("CanChangeItem", BindingMode.OneWay, new BooleanInverterConvertor()));
                    controlContainer.Content = dateTimeEdit;
                    
                    // EffDate gets an editor but no extra column, because the default grid layout
                    // already has an EffDate column.
                    if (!string.Equals(glsoeField.RelField, "EffDate", StringComparison.OrdinalIgnoreCase))
                    {
                        // Create transaction grid column
                        transactionGrid?.Columns.Add(new GridDateTimeColumn
                        {
                            HeaderText = glsoeField.Caption,
                            MappingName = glsoeField.RelField
                        });
                    }
                }
                else if (type == typeof(int) || type == typeof(int?))
                {
                    // Integer fields use a nullable integer box and a numeric column with no
                    // decimal places.
                    var integerTextBox = new IntegerTextBox { UseNullOption = true, NullValue = null };
                    integerTextBox.SetResourceReference(FrameworkElement.MinHeightProperty, "MinTextBoxHeight");
                    integerTextBox.SetBinding(IntegerTextBox.ValueProperty, CreateBinding($"CurrentItem.{glsoeField.RelField}", BindingMode.TwoWay, null, ""));
                    integerTextBox.SetBinding(TextBoxBase.IsReadOnlyProperty, CreateBinding("CanChangeItem", BindingMode.OneWay, new BooleanInverterConvertor()));
                    controlContainer.Content = integerTextBox;

                    // Create transaction grid column
                    transactionGrid?.Columns.Add(new GridNumericColumn
                    {
                        HeaderText = glsoeField.Caption,
                        MappingName = glsoeField.RelField,
                        NumberDecimalDigits = 0
                    });
                }
                else if (type == typeof(bool) || type == typeof(bool?))
                {
                    // Boolean fields bind to the check box's IsChecked state and use a check-box
                    // grid column.
                    var checkBox = new CheckBox();
                    checkBox.SetResourceReference(FrameworkElement.MinHeightProperty, "MinTextBoxHeight");
                    checkBox.SetBinding(ToggleButton.IsCheckedProperty, CreateBinding($"CurrentItem.{glsoeField.RelField}"));
                    checkBox.SetBinding(TextBoxBase.IsReadOnlyProperty, CreateBinding("CanChangeItem", BindingMode.OneWay, new BooleanInverterConvertor()));
                    controlContainer.Content = checkBox;
                    
                    // Create transaction grid column
                    transactionGrid?.Columns.Add(new GridCheckBoxColumn
                    {
                        HeaderText = glsoeField.Caption,
                        MappingName = glsoeField.RelField
                    });
                }

                // Every SOE field adds a container, whether or not its type matched a branch
                // above.
                ControlList.Add(controlContainer);
            }

            // The base load runs only after the editors and columns exist, and a false result from
            // it is passed on unchanged.
            if (!await base.OnLoadJournalAsync(isDuplicate, isPending, soeToLoad))
            {
                return false;
            }

            // Select the first transaction of the journal
            CurrentItem = PostingJournal?.PostJournalTable.Rows.FirstOrDefault();

            // Loading journal
            IsJournalLoaded = true;

            return true;
        }
        catch (Exception ex)
        {
            // Errors here hide the busy indicator and return false, so callers see the same result
            // as a failed check.
            _logger?.LogError(ex, "There was an issue loading the selected journal.");
            WpfMessageBox.Show(WpfWindow, "There was an issue loading the selected journal. Please try again.",
                "Journal Load Error", icon: MessageBoxImage.Error, ex: ex);
            HideBusy(true);
            return false;
        }
    }
    
    /// <summary>
    /// Saves the outgoing transaction before the base creates a new one. Its account segments,
    /// AcctId and Description are then copied, so consecutive lines default to the same account and
    /// text.
    /// </summary>
    public override async Task OnAddAsync()
    {
        var oldItem = CurrentItem;
        
        await base.OnAddAsync();

        if (oldItem != null && CurrentItem != null)
        {
            CurrentItem.Acct1 = oldItem.Acct1;
            CurrentItem.Acct2 = oldItem.Acct2;
            CurrentItem.Acct3 = oldItem.Acct3;
            CurrentItem.Acct4 = oldItem.Acct4;
            CurrentItem.Acct5 = oldItem.Acct5;
            CurrentItem.Acct6 = oldItem.Acct6;
            CurrentItem.Acct7 = oldItem.Acct7;
            CurrentItem.Acct8 = oldItem.Acct8;
            CurrentItem.AcctId = oldItem.AcctId;
            CurrentItem.Description = oldItem.Description;
        }

        if (CurrentItem != null)
        {
            // Amount starts at 0 rather than null, so the missing-amount check at save does not
            // fire for a new line.
            CurrentItem.Amount = 0.0M;
        }
        
        (WpfWindow as GeneralLedgerPostWindow)?.AcctControl.CogSetFocus();
    }
    
    /// <summary>
    /// All checks are skipped when isLoad is true, as is the confirmation message. Otherwise each
    /// failed check hides the busy indicator and returns false.
    /// </summary>
    public override async Task<bool> OnSaveChangesAsync(Post item, bool showSuccessMessage, bool stayOnRecord, bool isLoad = false)
    {
        try
        {
            ShowBusy("Saving Transaction");

            if (!isLoad)
            {
                // For an existing record, the stored EffDate from before the edit is checked, so a
                // transaction dated in a closed period cannot be changed even if its date is moved
                // forward. A missing stored value counts as Error and is rejected too.
                if (item != null && !item.WahooModified.HasFlag(WahooRecordStatus.Insert))
                {
                    var originalEffDate = PostingJournal?.PostJournalTable.GetColumnOriginalValue(item, "EffDate") as DateTime?;
                    var resultOriginalEffDate = originalEffDate != null
                        ? StaticCode.ValidateEffDate(originalEffDate.Value)
                        : StaticCode.DateCheckResult.Error;
                    if (resultOriginalEffDate == StaticCode.DateCheckResult.BeforeFiscalYear ||
                        resultOriginalEffDate == StaticCode.DateCheckResult.BeforeLastReconciliation ||
                        resultOriginalEffDate == StaticCode.DateCheckResult.Error)
                    {
                        WpfMessageBox.Show(WpfWindow,
                            "The original effective date of the selected transaction is before the current fiscal start date and cannot be modified.",
                            "Before Fiscal Start Date",
                            icon: MessageBoxImage.Error);
                        HideBusy(false);
                        return false;
                    }
                }

                // Check if the effective date is set before the current fiscal start date
                var resultEffDate = item != null
                    ? StaticCode.ValidateEffDate(item.EffDate)
                    : StaticCode.DateCheckResult.Error;
                // Also checks the date as edited. The message wording depends on whether the
                // record is a new insert.
                if (resultEffDate is StaticCode.DateCheckResult.BeforeFiscalYear or StaticCode.DateCheckResult.BeforeLastReconciliation or StaticCode.DateCheckResult.Error)
                {
                    WpfMessageBox.Show(WpfWindow,
                        item?.WahooModified.HasFlag(WahooRecordStatus.Insert) == true
                            ? "You may not add a transaction with an effective date before your fiscal year start date."
                            : "The effective date of the selected transaction is before the current fiscal start date and cannot be modified.",
                        "Before Fiscal Start Date",
                        icon: MessageBoxImage.Error);
                    HideBusy(false);
                    return false;
                }

                // Also fires when item itself is null, because item?.Amount is then null.
                if (item?.Amount == null)
                {
                    WpfMessageBox.Show(WpfWindow, "No amount entered. Enter an amount and try again.",
                        "No Amount", icon: MessageBoxImage.Error);
                    HideBusy(false);
                    return false;
                }

                // Strings must be non-empty and other types non-null, so 0 or false count as
                // filled. When RelField names no property, the value is null and the field is
                // reported as missing.
                foreach (var glsoeField in _glSoeRfTable.Rows)
                {
                    if (glsoeField.Required == true)
                    {
                        var glsoeProp = this.CurrentItem?.GetType().GetProperty(glsoeField.RelField);
                        var itemValue = glsoeProp?.GetValue(item);
                        var fieldType = glsoeProp?.PropertyType;

                        var nothingInfield = false;

                        if (fieldType == typeof(string))
                        {
                            if (string.IsNullOrEmpty(itemValue as string))
                            {
                                nothingInfield = true;
                            }
                        }
                        else if (itemValue == null)
                        {
                            nothingInfield = true;
                        }

                        if (nothingInfield)
                        {
                            WpfMessageBox.Show(WpfWindow,
                                $"The field {glsoeField.Caption} is required. Please enter a value and try again.",
                                "Missing Required Field", icon: MessageBoxImage.Warning);
                            HideBusy(false);
                            return false;
                        }
                    }
                }
                
                // Check if INV ACCT and if so, make sure the Inv code version 
                var account = _glAcctData?.GetGlAcctsFromId(item?.AcctId);
                string? acctContent = null;
                // Uses the same parent walk as AddRemoveAdditionalFieldsFromAccount to find the
                // inherited content code.
                while (account != null && string.IsNullOrEmpty(acctContent))
                {
                    acctContent = account.AcctContent;
                    account = account.Parent;
                }

                // Content codes are matched exactly here. Cases are tried in order, so an INV line
                // missing both values reports INV Code first.
                switch (acctContent)
                {

                    case "INV" when string.IsNullOrEmpty(item?.InvCode):
                        WpfMessageBox.Show(WpfWindow,
                            "The field INV Code is required. Please enter a value and try again.",
                            "Missing Required Field", icon: MessageBoxImage.Warning);
                        HideBusy(false);
                        return false;
                    case "INV" when item?.Qty == null:
                        WpfMessageBox.Show(WpfWindow,
                            "The field Quantity is required. Please enter a value and try again.",
                            "Missing Required Field", icon: MessageBoxImage.Warning);
                        HideBusy(false);
                        return false;
                    // The when clause applies to all three codes, so each of them requires EquNbr.
                    case "DEE" or "DFE" or "ECO" when string.IsNullOrEmpty(item?.EquNbr):
                        WpfMessageBox.Show(WpfWindow,
                            "The field EQU Nbr is required. Please enter a value and try again.",
                            "Missing Required Field", icon: MessageBoxImage.Warning);
                        HideBusy(false);
                        return false;
                }
            }
            
            // Save Post - will save everything that requires saving at the base level.
            if (!await base.OnSaveChangesAsync(item, showSuccessMessage, stayOnRecord, isLoad))
            {
                // The base save has already reported its own outcome, so this only hides the busy
                // indicator.
                HideBusy(false);
                return false;
            }
            
            // The confirmation appears only for interactive saves, never during a load.
            if (!isLoad)
            {
                // Tell the user that the journal has been saved
                await ShowSaveConfirmationAsync(WpfWindow, "The transaction has saved successfully.",
                    "Changes saved successfully", MenuId.GeneralLedgerPost);
            }

            // Loading is over
            HideBusy(false);
            return true;
        }
        catch (Exception ex)
        {
            // The busy indicator is hidden before logging and showing the error.
            HideBusy(true);
            _logger?.LogError(ex, "There was an issue saving the journal.");
            WpfMessageBox.Show(WpfWindow, "There was an issue saving the journal. Please try again.", "Save Error",
                icon: MessageBoxImage.Error, ex: ex);
            return false;
        }
    }

    /// <summary>
    /// Checks run in order: journal loaded, default description, no pending edits, at least one
    /// row, balance. Then it commits, unloads and calls the base commit. Each failed step hides the
    /// busy indicator and returns false.
    /// </summary>
    public override async Task<bool> OnCommitAsync(bool showSuccessMessage, bool reloadJrnlNbrs = true)
    {
        // Returns before the busy indicator is shown, so there is nothing to hide.
        if (PostingJournal == null) return false;

        try
        {
            ShowBusy("Committing Journal");

            // These two returns hide the busy indicator before leaving.
            if (string.IsNullOrEmpty(LoadedJournalSoe))
            {
                HideBusy(false);
                return false;
            }
            if (LoadedJournalNumber == null)
            {
                HideBusy(false);
                return false;
            }

            // If no description set the defaults using the SOE and the EffDate or last post EffDate (probably not the current EffDate as people might commit without refreshing the UI.)
            if (string.IsNullOrEmpty(LoadedJournalDescription))
            {
                // The default description is the SOE followed by the latest EffDate among the
                // rows, or the screen's EffDate in short-date format when there are no rows. For
                // example, rows dated the 1st and the 15th give the SOE plus the 15th. It is set
                // even if a later check then stops the commit.
                var effDateString = !PostingJournal.PostJournalTable.Rows.Any()
                    ? EffDate?.ToString("d")
                    : PostingJournal.PostJournalTable.Rows.Max(mx => mx.EffDate).ToShortDateString();
                
                LoadedJournalDescription = LoadedJournalSoe + " " + effDateString;
            }
            
            // Do not commit if there are any pending changes
            foreach (var tRecord in PostingJournal.PostJournalTable.Rows)
            {
                // Stops at the first row that reports pending changes.
                if (await DoCheckIfWahooRecordHasPendingChanges(tRecord))
                {
                    HideBusy(false);
                    return false;
                }
            }
            
            // Do not commit if there are no transactions
            if (!PostingJournal.PostJournalTable.Rows.Any())
            {
                WpfMessageBox.Show(WpfWindow,
                    "No transactions entered. Enter balancing transactions to commit this journal, otherwise click Unload.",
                    "No Transactions",
                    icon: MessageBoxImage.Stop);
                HideBusy(false);
                return false;
            }
            
            // Check if the journal is in balance
            var verifyResult = PostingJournal?.VerifyPostJournalBalance();
            // The messages show that 1 means the journal totals do not balance and 2 means a fund
            // does not balance. Any other value lets the commit go ahead.
            if (verifyResult == 1)
            {
                WpfMessageBox.Show(WpfWindow,
                    "Unable to commit the journal because it is out of balance. Adjust the journal to balance and try again.",
                    "Journal Out of Balance",
                    icon: MessageBoxImage.Stop);
                HideBusy(false);
                return false;
            }
            
            if (verifyResult == 2)
            {
                WpfMessageBox.Show(WpfWindow,
                    "Unable to commit the journal because one or more funds are out of balance. Ensure all funds referenced in the journal balance and try again.",
                    "Fund Out of Balance",
                    icon: MessageBoxImage.Stop);
                HideBusy(false);
                return false;
            }
            
            // Commit Journal
            if (!await CommitJournal(LoadedJournalSoe, (int)LoadedJournalNumber, LoadedJournalDescription, LoadedJournalPayrollId))
            {
                // A failed commit leaves the journal loaded, so the user can correct it.
                HideBusy(false);
                return false;
            }
            
            // Commit was successful, show the user that the journal has committed successfully 
            if (showSuccessMessage)
            {
                WpfMessageBox.Show(WpfWindow, "The journal has been committed successfully.",
                    "Journal committed successfully",
                    icon: MessageBoxImage.Information);
            }

            // Unload the committed journal
            await OnUnloadJournalAsync(false, reloadJrnlNbrs, false);

            // Let the base finish the commit
            if (!await base.OnCommitAsync(showSuccessMessage, reloadJrnlNbrs))
            {
                // The journal has already been committed and unloaded by this point. This only
                // reports the base step's failure.
                HideBusy(false);
                return false;
            }

            // Loading is over
            HideBusy(false);
            return true;
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "There was an issue committing the journal.");
            WpfMessageBox.Show(WpfWindow, "There was an issue committing the journal. Please try again.",
                "Commit Error", icon: MessageBoxImage.Error, ex: ex);
            HideBusy(true);
            return false;
        }
    }

    /// <summary>
    /// Asks for confirmation only when showDialog is true; declining returns before anything
    /// changes. Commit calls this with false, so no prompt appears there.
    /// </summary>
    public override async Task OnUnloadJournalAsync(bool showDialog, bool reloadJrnlNbrs = true, bool isPending = false)
    {
        try
        {
            if (showDialog && WpfMessageBox.Show(WpfWindow,
                    "Unloading the journal will cause any changes to be lost. Would you like to continue unloading the journal?",
                    "Unload Journal Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes) return;
                
            await base.OnUnloadJournalAsync(showDialog, reloadJrnlNbrs, isPending);
            
            var transactionGrid = (WpfWindow as GeneralLedgerPostWindow)?.TransactionsGrid;
            // Filters are cleared before the columns are rebuilt.
            transactionGrid?.ClearFilters();
            
            if (transactionGrid?.Columns != null)
            {
                // Restores the five default columns. Journal load depends on this layout: the
                // budget swap inserts at index 2, and EffDate fields skip adding a column.
                transactionGrid.Columns.Clear();
                transactionGrid.Columns.Add(new GridNumericColumn
                {
                    MappingName = "JrnlLine",
                    HeaderText = "Line",
                    NumberDecimalDigits = 0,
                    AllowFiltering = false
                });
                transactionGrid.Columns.Add(new GridTextColumn
                {
                    MappingName = "Description",
                    ColumnSizer = GridLengthUnitType.AutoWithLastColumnFill
                });
                transactionGrid.Columns.Add(new GridNumericColumn
                {
                    MappingName = "Amount"
                });
                transactionGrid.Columns.Add(new GridTextColumn
                {
                    MappingName = "DisplayAccount",
                    HeaderText = "Account"
                });
                transactionGrid.Columns.Add(new GridDateTimeColumn
                {
                    MappingName = "EffDate"
                });
            }

            // Clearing the editors and the stored content code means the next item change builds
            // the account-specific editors from scratch.
            ControlList.Clear();
            _prevAcctContent = string.Empty;
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "There was an issue unloading the journal");
            WpfMessageBox.Show(WpfWindow, "There was an issue unloading the journal. Please try again.", "Unload Error",
                icon: MessageBoxImage.Error, ex: ex);
        }
    }

    /// <summary>
    /// Account-specific editors are brought up to date before the base handler runs.
    /// </summary>
    public override Task OnCurrentItemChangedAsync(Post oldValue, Post newValue)
    {
        AddRemoveAdditionalFieldsFromAccount();
        return base.OnCurrentItemChangedAsync(oldValue, newValue);
    }

    /// <summary>
    /// Nothing is printed while the current record has pending changes.
    /// </summary>
    public override async Task OnPrintReportAsync()
    {
        if (await DoCheckIfWahooRecordHasPendingChanges(CurrentItem)) return;
            
        // With no posting journal these are null. With an empty table they are null as well.
        var startDate = PostingJournal?.PostJournalTable.Rows.Min(mn => (DateTime?)mn.EffDate);
        // Casting to DateTime? makes Min and Max return null for an empty table instead of
        // throwing, so an empty or missing journal gives an empty date range.
        var endDate = PostingJournal?.PostJournalTable.Rows.Max(mx => (DateTime?)mx.EffDate);
        
        // Process report
        var reportParams = "p_ReportTableS=PST|" +
                           $"p_EffDateR={startDate}, {endDate}|" +
                           $"p_SOEMR={LoadedJournalSoe}|" +
                           $"p_JrnlNbrMR={LoadedJournalNumber}";
        try
        {
            // The parameters form a pipe-separated list of name=value pairs, with the date range
            // written as "start, end".
            ReportLoader.LoadReportAutomatically(143, WpfWindow, reportParams);
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "There was an issue loading the report."); 
            WpfMessageBox.Show(WpfWindow, "There was an issue loading the report. Please try again.",
                "Report Load Error", icon: MessageBoxImage.Error, ex: ex);
        }
        
        // The base print step runs even when loading the report failed.
        await base.OnPrintReportAsync();
    }

    /// <summary>
    /// Runs the base load first, then creates the posting journal and loads account data and the
    /// lookup tables. The busy indicator is shown for the whole sequence and hidden on both success
    /// and failure.
    /// </summary>
    public override async Task OnLoadedAsync(object passed)
    {
        try
        {
            ShowBusy("Loading General Ledger Post");
            
            await base.OnLoadedAsync(passed);

            PostingJournal = new PostJournal(StaticData.GaltezaUserId, WahooConnection, WpfWindow, MenuId.GeneralLedgerPost);
            
            // Widths scale with the system message font size. For example, a 12-point font gives a
            // header width of 78 and a button width of 96.
            WpfWindow.Resources["TextHeaderWidth"] = SystemFonts.MessageFontSize * 6.5;
            WpfWindow.Resources["JLGButtonWidth"] = SystemFonts.MessageFontSize * 8.0;
            
            if (_glAcctData != null)
            {
                await _glAcctData.LoadDataAsync(WahooConnection);
            
                // Get this after the effective year changes
                AccountControlSet = _glAcctData.AccountCtrlSettings;
            }
            
            // Rights are refreshed before raising CanDeleteAllItems, so its bindings re-read the
            // value with the current rights.
            RefreshUserSecurityRights(MenuId.GeneralLedgerPost);

            OnPropertyChanged(nameof(CanDeleteAllItems));

            // Each table is configured before its first query.
            WahooTableConfiguration(_glSoeRfTable);
            WahooTableConfiguration(InventoryTable);
            WahooTableConfiguration(EquipmentTable);

            await InventoryTable.PrepareWahooQueryAndReadResults(
                "SELECT InventorId, Code, Description FROM Inventor WHERE ActiveStatus = 'A'");

            await EquipmentTable.PrepareWahooQueryAndReadResults(
                "SELECT EquipmenId, Code, Name FROM Equipmen WHERE DisposalDate IS NULL");

            WahooTableConfiguration(GlSoeTable);
            // The listed SOE codes are excluded, so they never appear among the SOEs offered here.
            await GlSoeTable.PrepareWahooQueryAndReadResults(
                "SELECT SOE, SOEName FROM GLSOE WHERE SOE NOT IN ('PR', 'FA', 'EQU', 'INV', 'ARI', 'ARP', 'AP', 'CRJ', 'PRB', 'PRC', 'PRD')");

            foreach (var soeRow in GlSoeTable.Rows)
            {
                // SoeList is added to here, not replaced.
                SoeList.Add(soeRow.SOE);
            }

            // Set the transaction grid
            if (WpfWindow is GeneralLedgerPostWindow wWindow)
            {
                // The base view model gets the window's transaction grid only when the window is a
                // GeneralLedgerPostWindow.
                this.TransactionGrid = wWindow.TransactionsGrid;
            }

            // Loading is over
            HideBusy(false);
        }
        catch (Exception ex)
        {
            HideBusy(true);
            _logger?.LogError(ex, "Unable to load General Ledger Post.");
            WpfMessageBox.Show(WpfWindow, "Unable to load General Ledger Post.", "Load Error",
                icon: MessageBoxImage.Error, ex: ex);
        }
    }
}
