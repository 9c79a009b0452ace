/*
 * Hosts the Clearinghouse grid, binds it to the view model, and disposes the grid when the window
 * closes.
 */
using CogUiFramework.CogUiBase.CogWindow;
using System;

namespace WelraBex.Modules.HumanResources
{
    public partial class ClearinghouseFileWindow : CogBaseWindow
    {
        public ClearinghouseFileWindow(ClearinghouseFileViewModel vm) : base(vm)
        {
            DataContext = vm;
            InitializeComponent();
        }

        public ClearinghouseFileWindow()
        {
            InitializeComponent();
        }

        protected override void OnClosed(EventArgs e)
        {
            // The grid is disposed before the base close logic runs.
            EmployeesDataGrid.Dispose();
            base.OnClosed(e);
        }
    }
}
