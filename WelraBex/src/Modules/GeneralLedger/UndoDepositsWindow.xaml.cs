/*
 * Window for undoing deposits. On close it clears the grid's detail view definitions and disposes
 * the grid before the base close handling runs.
 */
using CogUiFramework.CogUiBase.CogWindow;
using Syncfusion.UI.Xaml.Grid;
using System;

namespace WelraBex.Modules.GeneralLedger
{
  public partial class UndoDepositsWindow : CogBaseWindow
  {
    public UndoDepositsWindow(UndoDepositsViewModel vm) : base(vm)
    {
      DataContext = vm;

      InitializeComponent();
    }

    public UndoDepositsWindow()
    {
      InitializeComponent();
    }

    protected override void OnClosed(EventArgs e)
    {
      UndoDepositsGrid.DetailsViewDefinition.Clear();
      UndoDepositsGrid.Dispose();
      base.OnClosed(e);
    }
  }
}
