using CogUiFramework.CogUiBase.CogWindow;

namespace WelraBex.Modules.GeneralLedger;

/// <summary>
/// Closes the fiscal year: posts the closing entries and the opening balances of the new year.
/// </summary>
public partial class PostBalancesForwardWindow : CogBaseWindow
{
    public PostBalancesForwardWindow(PostBalancesForwardViewModel vm) : base(vm)
    {
        DataContext = vm;
        InitializeComponent();
    }

    public PostBalancesForwardWindow()
    {
        InitializeComponent();
    }
}
