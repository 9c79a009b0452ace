/*
 * Hosts the EEO-4 view model in a window and disposes the employee grid when the window closes.
 */
using System;
using System.Windows;
using CogUiFramework.CogUiBase.CogWindow;

namespace WelraBex.Modules.HumanResources;

/// <summary>
/// Interaction logic for Eeo4FileWindow.xaml
/// </summary>
public partial class Eeo4FileWindow : CogBaseWindow
{
    #region ctor

    public Eeo4FileWindow(Eeo4FileViewModel vm) : base(vm)
    {
        // The DataContext is set before InitializeComponent so that XAML bindings resolve against
        // the view model when the controls are created.
        DataContext = vm;
        InitializeComponent();
    }

    public Eeo4FileWindow()
    {
        InitializeComponent();
    }

    #endregion

    #region Overrides

    protected override void OnClosed(EventArgs e)
    {
        // The grid is disposed before the base close handling runs.
        EmpGrid.Dispose();
        base.OnClosed(e);
    }

    #endregion
}
