using System.Windows;
using System.Windows.Input;
using CogUiFramework.CogUiBase.CogWindow;
using WelraBex.Controls.AccountControls;

namespace WelraBex.Modules.GeneralLedger;

/// <summary>
/// Bank account maintenance: each bank account with its cash account for every fund.
/// </summary>
public partial class FinancialInstitutionsWindow : CogBaseWindow
{
    public FinancialInstitutionsWindow(FinancialInstitutionsViewModel vm) : base(vm)
    {
        DataContext = vm;
        InitializeComponent();
    }

    public FinancialInstitutionsWindow()
    {
        InitializeComponent();
    }

    /// <summary>
    /// A keyboard shortcut can act before the account control being typed in has been left, so
    /// that control writes its typed account to its record first.
    /// </summary>
    public void ForceAcctControlUpdate()
    {
        if (Keyboard.FocusedElement is DependencyObject focused)
        {
            (focused as GaltezaAccountControl ?? GaltezaAccountControl.FindAncestor<GaltezaAccountControl>(focused))?.ForceRecordUpdate();
        }
    }
}
