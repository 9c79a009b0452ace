/*
 * Hosts the state trunkline adjustment view model. The DataContext is set before
 * InitializeComponent so bindings resolve against that view model. The parameterless constructor
 * leaves DataContext unset.
 */
using CogUiFramework.CogUiBase.CogWindow;
using System.Diagnostics.CodeAnalysis;

namespace WelraBex.Modules.GeneralLedger
{
    [ExcludeFromCodeCoverage]
    public partial class StateTrunklineAdjustmentWindow : CogBaseWindow
	{
        public StateTrunklineAdjustmentWindow(StateTrunklineAdjustmentViewModel vm)
                                                : base(vm)
        {
            DataContext = vm;
            InitializeComponent();
		}

        public StateTrunklineAdjustmentWindow()
		{
			InitializeComponent();
        }
	}
}
