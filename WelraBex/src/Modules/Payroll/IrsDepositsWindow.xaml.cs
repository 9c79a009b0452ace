using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using CogUiFramework.CogUiBase;
using CogUiFramework.CogUiBase.CogWindow;
using Syncfusion.UI.Xaml.Grid;

namespace WelraBex.Modules.Payroll;

/// <summary>
/// Shows the IRS deposits grid for the quarterly tax forms view model
/// passed in through Tag.
/// </summary>
public partial class IrsDepositsWindow : CogBaseWindow
{
    /// <summary>
    /// No view model goes to the base; the data context is set later from Tag.
    /// </summary>
    public IrsDepositsWindow() : base(null)
    {
        InitializeComponent();
    }

    private void IrsDepositsWindow_Loaded(object sender, RoutedEventArgs e)
    {
        // When Tag is not that view model, the data context stays unset and the grid shows no
        // data.
        if (Tag is QuarterlyTaxFormsViewModel vm)
            DataContext = vm;
    }

    private void CloseButton_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }

    protected override void OnClosed(EventArgs e)
    {
        SfDepositsGrid.Dispose();
        base.OnClosed(e);
    }
}
