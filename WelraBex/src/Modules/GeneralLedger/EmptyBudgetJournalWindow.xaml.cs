/*
 * Code-behind for the empty budget journal window that can bind its view model as data context,
 * and disposes the fundsgrid control when the window closes.
 */
using System;
using System.Windows.Controls;

namespace WelraBex.Modules.GeneralLedger;

/// <summary>
/// Interaction logic for EmptyBudgetJournalWindow.xaml
/// </summary>
public partial class EmptyBudgetJournalWindow
{
    public EmptyBudgetJournalWindow(EmptyBudgetJournalViewModel vm) : base(vm)
    {
        DataContext = vm;
        InitializeComponent();
    }

    public EmptyBudgetJournalWindow()
    {
        InitializeComponent();
    }

    protected override void OnClosed(EventArgs e)
    {
        fundsgrid.Dispose();
        base.OnClosed(e);
    }
}
