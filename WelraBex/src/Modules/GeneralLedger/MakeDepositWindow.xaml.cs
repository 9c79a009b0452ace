/*
 * Window code-behind that can be built with or without a view model, using it as the data context,
 * and that disposes the transaction grid when the window closes.
 */
using CogUiFramework.CogUiBase;
using CogUiFramework.CogUiBase.CogWindow;
using Syncfusion.Windows.Tools.Controls;

namespace WelraBex.Modules.GeneralLedger
{
    public partial class MakeDepositWindow : CogBaseWindow
    {
        public MakeDepositWindow(MakeDepositViewModel vm) : base(vm)
        {
            DataContext = vm;
            InitializeComponent();
        }

        /// <summary>
        /// Leaves DataContext unset, so bindings have no source until one is assigned.
        /// </summary>
        public MakeDepositWindow()
        {
            InitializeComponent();
        }

        protected override void OnClosed(System.EventArgs e)
        {
            DepositTransGrid.Dispose();
            base.OnClosed(e);
        }
    }
}
