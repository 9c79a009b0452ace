/*
 * Window that shows the PM scheduler. The main constructor passes the view model to the base
 * window and sets it as DataContext before InitializeComponent, so XAML bindings resolve against
 * it as they load. On close, the grid is disposed before the base close handling runs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using CogUiFramework.CogUiBase;
using CogUiFramework.CogUiBase.CogWindow;

namespace WelraBex.Modules.Equipment
{
    /// <summary>
    /// Interaction logic for PmSchedulerWindow.xaml
    /// </summary>
    public partial class PmSchedulerWindow : CogBaseWindow
    {
        public PmSchedulerWindow(PmSchedulerViewModel vm) : base(vm)
        {
            DataContext = vm;
            InitializeComponent();
        }

        /// <summary>
        /// Designer Use Only
        /// </summary>
        public PmSchedulerWindow() => InitializeComponent();

        protected override void OnClosed(EventArgs e)
        {
            PmsDataGrid.Dispose();
            base.OnClosed(e);
        }
    }
}
