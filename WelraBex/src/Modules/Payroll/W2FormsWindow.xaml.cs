/*
 * Hosts the W-2 grid for a W2FormsViewModel, which becomes its DataContext, and releases the grid
 * when the window closes.
 */
#nullable disable
using System.Windows;
using CommunityToolkit.Mvvm.Input;
using WelraBex.Common;
using CogUiFramework.CogUiBase.CogWindow;
using Syncfusion.UI.Xaml.Grid;
using CogUiFramework.CogUiBase;
using Syncfusion.SfSkinManager;
using Galteza.Data;
using Galteza.Data.Tables;
using Galteza.Data.CustomData;
using Microsoft.Extensions.DependencyInjection;
using WahooORM;

namespace WelraBex.Modules.Payroll;

/// <summary>
/// This is the W2 Forms Window
/// </summary>
public partial class W2FormsWindow : CogBaseWindow {
    public W2FormsWindow(W2FormsViewModel vm) : base(vm) {
        DataContext = vm;
        InitializeComponent();
    }

    public W2FormsWindow() {
        InitializeComponent();
    }

    /// <summary>
    /// The grid's detail definitions are cleared and the grid disposed before the base call, so
    /// cleanup finishes before the view model learns of the close.
    /// </summary>
    protected override void OnClosed(System.EventArgs e) {
        W2Grid.DetailsViewDefinition.Clear();
        W2Grid.Dispose();
        // Call base last to notify vm of close 
        base.OnClosed(e);
    }

    private void CurrencyTextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e) {
    }
}
