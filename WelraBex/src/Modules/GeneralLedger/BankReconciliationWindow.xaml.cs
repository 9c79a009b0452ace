/*
 * Code-behind for the bank reconciliation window that ties grid row selection to each
 * transaction's Cleared flag. Selecting a row marks its transaction cleared and deselecting a row
 * unmarks it. After each real change the view model recalculates its totals for that transaction.
 * When the window closes, the grid is disposed before the base close handling runs.
 */
using CogUiFramework.CogUiBase.CogWindow;

using Syncfusion.UI.Xaml.Grid;

namespace WelraBex.Modules.GeneralLedger;

public partial class BankReconciliationWindow :CogBaseWindow
{
    public BankReconciliationWindow(BankReconciliationViewModel vm):base(vm)
    {
        DataContext = vm;//needs to be set before initializecomponent to prevent compiler error generated in the class create from xaml.
        InitializeComponent();
    }

    public BankReconciliationWindow()
    {
        InitializeComponent();
    }

    /// <summary>
    /// A flag is flipped only when it differs from the new selection state, so UpdateTotals runs
    /// once per actual change. Rows whose data is not a BankRecTransactions, or a view model that
    /// is not a BankReconciliationViewModel, are ignored.
    /// </summary>
    private void BankRecTransGrid_SelectionChanged(object sender, GridSelectionChangedEventArgs e)
    {
        foreach (var addedItem in e.AddedItems)
        {
            var rowInfo = (GridRowInfo)addedItem;
            if (rowInfo.RowData is BankRecTransactions transaction )
            {
                if (!transaction.Cleared)
                {
                    transaction.Cleared = true;
                    if (BaseWindowViewModel is BankReconciliationViewModel transactions)
                    {
                        transactions.UpdateTotals(transaction);
                    }
                }
            }
        }

        foreach (var removed in e.RemovedItems)
        {
            var rowInfo = (GridRowInfo)removed;
            if (rowInfo.RowData is BankRecTransactions transaction)
            {
                if (transaction.Cleared)
                {
                    transaction.Cleared = false;

                    if (BaseWindowViewModel is BankReconciliationViewModel transactions)
                    {
                        transactions.UpdateTotals(transaction);
                    }
                }
            }
        }
    }

    protected override void OnClosed(EventArgs e)
    {
        BankRecTransGrid.Dispose();

        base.OnClosed(e);
    }
}
