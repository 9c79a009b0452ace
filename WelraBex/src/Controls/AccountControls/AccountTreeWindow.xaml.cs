/*
 * Shows general-ledger accounts as a tree in a dialog. Each node's child accounts are loaded only
 * when the node is expanded, and Apply or Close report the result through DialogResult. The
 * constructor takes the root accounts and settings. The on-demand command filters an account's
 * ChildAccountList by its level, the configured level count and Filters before filling the node.
 * On load, a preset SelectedAccount is found by walking down from its root, one account segment
 * per level. Each node on the path is loaded and expanded, and then the account is reselected.
 * SetProperty raises PropertyChanged so that bindings to SelectedAccount and AccountTypeVisibility
 * refresh.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using CogUiFramework.CogUiBase.CogWindow;
using Syncfusion.UI.Xaml.TreeView;
using Syncfusion.UI.Xaml.TreeView.Engine;
using Syncfusion.UI.Xaml.TreeView.Helpers;
using Galteza.Data.Tables;
using Galteza.Data.Common;
using WelraBex.Common;

namespace WelraBex.Controls.AccountControls;

public partial class AccountTreeWindow : CogBaseWindow, INotifyPropertyChanged
{
    #region properties

    public List<GLAccts> AccountTreeRoots { get; set; }
    public GaltezaAccountControl? ParentControl { get; set; }
    public AccountControlSettings? Settings { get; set; }
    public FilterSettings? Filters { get; set; }
    private GLAccts _selectedAccount;

    public GLAccts SelectedAccount
    {
        get { return _selectedAccount; }
        set => SetProperty(ref _selectedAccount, value);
    }

    public string? SelectedAccountString { get; set; }
    public string? AccountName { get; set; }

    private Visibility _accountTypeVisibility;

    public Visibility AccountTypeVisibility
    {
        get { return _accountTypeVisibility; }
        set => SetProperty(ref _accountTypeVisibility, value);
    }

    public ICommand TreeViewOnDemandCommand { get; set; }

    public event PropertyChangedEventHandler? PropertyChanged;

    #endregion properties

    #region constructor

    public AccountTreeWindow(List<GLAccts> roots, AccountControlSettings settings)
    {
        AccountTreeRoots = roots;
        Settings = settings;
        // Starts collapsed, and treegrid_SelectionChanged changes it later.
        _accountTypeVisibility = Visibility.Collapsed;
        // This property raises no PropertyChanged, so it is assigned before InitializeComponent
        // loads the XAML.
        TreeViewOnDemandCommand = new OnDemandCommand(ExecuteOnDemandLoading, CanExecuteOnDemandLoading);

        InitializeComponent();
    }

    #endregion constructor

    #region events

    /// <summary>
    /// Returns true only for a tree node holding a GLAccts with at least one child account, so leaf
    /// accounts and other content are never loaded on demand.
    /// </summary>
    private static bool CanExecuteOnDemandLoading(object sender)
    {
        if (sender is not TreeViewNode node)
        {
            return false;
        }

        if (node.Content is not GLAccts acct)
        {
            return false;
        }

        return acct.ChildAccountList != null && acct.ChildAccountList.Any();
    }

    private void ExecuteOnDemandLoading(object obj)
    {
        if (obj is not TreeViewNode node)
        {
            return;
        }

        // Children that are already populated, whether by an earlier expansion or by
        // LoadNodeChildren, are not filtered again; the node is just expanded.
        if (node.ChildNodes?.Count > 0)
        {
            node.IsExpanded = true;
            return;
        }

        node.ShowExpanderAnimation = true;
        GLAccts? acct = node.Content as GLAccts;
        // Filtering and population are queued at ApplicationIdle so the expander animation turned
        // on above can show first.
        treegrid.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, () =>
        {
            if (acct?.ChildAccountList == null)
            {
                return;
            }

            // The level count falls back to 0 when Settings is null.
            List<GLAccts> childList = GlAcctData.FilterAccounts(acct.ChildAccountList, acct.AcctLevel, Settings?.AccountLevelsUsed ?? 0, Filters);
            node.PopulateChildNodes(childList);
            if (childList.Count > 0)
            {
                node.IsExpanded = true;
            }

            node.ShowExpanderAnimation = false;
        });
    }

    #endregion events

    #region controls events

    private void ClickApply(object sender, RoutedEventArgs e)
    {
        DialogResult = true;
    }

    private void btnCloseWindow(object sender, RoutedEventArgs e)
    {
        DialogResult = false;
    }


    private void treegrid_SelectionChanged(object sender, ItemSelectionChangedEventArgs e)
    {
        // Shows the account-type area only when the current SelectedAccount has a non-empty
        // AcctType.
        AccountTypeVisibility = !string.IsNullOrEmpty(SelectedAccount?.AcctType) ? Visibility.Visible : Visibility.Collapsed;
    }

    /// <summary>
    /// Returns false and raises nothing when the new value equals the stored one, using the default
    /// comparer unless one is passed. The property name comes from the caller, so the
    /// SelectedAccount setter raises "SelectedAccount".
    /// </summary>
    protected virtual bool SetProperty<T>(ref T storage, T value, IEqualityComparer<T>? comparer = null, [System.Runtime.CompilerServices.CallerMemberName] string? propertyName = null)
    {
        if ((comparer ?? EqualityComparer<T>.Default).Equals(storage, value))
        {
            return false;
        }

        storage = value;
        RaisePropertyChanged(propertyName);
        return true;
    }

    protected void RaisePropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Synchronous form of the on-demand loader, used while restoring the selection at load. It has
    /// no already-populated check, so it populates again on every call.
    /// </summary>
    private void LoadNodeChildren(TreeViewNode node)
    {
        if (node == null)
        {
            return;
        }

        if (node.Content is not GLAccts acct)
        {
            return;
        }

        if (acct?.ChildAccountList == null)
        {
            return;
        }

        List<GLAccts> childList = GlAcctData.FilterAccounts(acct.ChildAccountList, acct.AcctLevel, Settings?.AccountLevelsUsed ?? 0, Filters);
        node.PopulateChildNodes(childList);
        if (childList.Count > 0)
        {
            node.IsExpanded = true;
        }
    }

    private void CogBaseWindow_Loaded(object sender, RoutedEventArgs e)
    {
        if (SelectedAccount == null)
        {
            return;
        }

        // Only the roots are searched, matching on the first segment, Acct1.
        GLAccts? gla = AccountTreeRoots.FirstOrDefault((fd) => fd.Acct1 == SelectedAccount.Acct1);
        if (gla == null)
        {
            return;
        }

        TreeViewItemInfoBase item = TreeViewHelper.GetItemInfo(treegrid, gla);
        if (item == null)
        {
            return;
        }

        TreeViewNode? lastNodeFound = null;
        LoadNodeChildren(item.Node);
        treegrid.ExpandNode(item.Node);
        TreeViewNode currentNode = item.Node;
        lastNodeFound = currentNode;

        // Walks levels 1 through AccountLevelsUsed - 2. For example, with 4 levels used, i takes 1
        // then 2, matching Acct2 then Acct3. When Settings is null the lifted comparison is false
        // and the loop does not run.
        for (int i = 1; i < Settings?.AccountLevelsUsed - 1; i++)
        {
            // Picks the child whose AccountLevelValue equals this level's segment, ignoring case.
            // The cast expects every child node's content to be a GLAccts.
            currentNode = currentNode.ChildNodes.FirstOrDefault((fd) => string.Compare(((GLAccts)fd.Content).AccountLevelValue, GetAccountStringLevel(SelectedAccount, i), StringComparison.OrdinalIgnoreCase) == 0);
            if (currentNode == null)
            {
                break;
            }

            LoadNodeChildren(currentNode);
            if (currentNode.HasChildNodes)
            {
                treegrid.ExpandNode(currentNode);
            }

            lastNodeFound = currentNode;
        }

        if (lastNodeFound != null)
        {
            // SelectedAccount is cleared, and the saved account is set as the tree's SelectedItem
            // in a later dispatcher callback, after the deepest matched node is scrolled into
            // view. Any exception from those calls is ignored.
            GLAccts? keepAccount = SelectedAccount;
            SelectedAccount = null;
            Dispatcher.BeginInvoke(() =>
            {
                try
                {
                    treegrid.BringIntoView(lastNodeFound.Content, false, false);
                    treegrid.SelectedItem = keepAccount;
                }
                catch
                {
                }
            });
        }
    }

    /// <summary>
    /// Maps a zero-based level to its account segment, 0 to Acct1 through 7 to Acct8. Any other
    /// level, or a null account, gives null.
    /// </summary>
    private static string? GetAccountStringLevel(GLAccts? gla, int level)
    {
        if (gla == null)
        {
            return null;
        }

        return level switch
        {
            0 => gla.Acct1,
            1 => gla.Acct2,
            2 => gla.Acct3,
            3 => gla.Acct4,
            4 => gla.Acct5,
            5 => gla.Acct6,
            6 => gla.Acct7,
            7 => gla.Acct8,
            _ => null,
        };
    }

    #endregion controls events
}
