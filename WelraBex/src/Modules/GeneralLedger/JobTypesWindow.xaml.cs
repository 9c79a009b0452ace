/*
 * Shows the job types view model in a window, with the view model set as DataContext before the
 * XAML loads, and disposes the main grid when the window closes.
 */
using System;
using CogUiFramework.CogUiBase;
using CogUiFramework.CogUiBase.CogWindow;

namespace WelraBex.Modules.GeneralLedger
{
    public partial class JobTypesWindow : CogBaseWindow
    {
        public JobTypesWindow(JobTypesViewModel vm) : base(vm)
        {
            DataContext = vm;
            InitializeComponent();
        }
        public JobTypesWindow()
        {
            InitializeComponent();
        }
        protected override void OnClosed(EventArgs e)
        {
            MainDataGrid.Dispose();
            base.OnClosed(e);
        }
    }
}
