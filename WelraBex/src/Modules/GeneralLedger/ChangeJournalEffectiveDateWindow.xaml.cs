/*
 * Hosts the change-journal-effective-date view model, which serves as the window's DataContext.
 */
using WelraBex.Controls;
using CogUiFramework.CogUiBase.CogWindow;

namespace WelraBex.Modules.GeneralLedger;

public partial class ChangeJournalEffectiveDateWindow : CogBaseWindow
{
    public ChangeJournalEffectiveDateWindow(ChangeJournalEffectiveDateViewModel vm) : base(vm)
    {
        DataContext = vm;
        InitializeComponent();
    }

    /// <summary>
    /// This constructor sets no view model or DataContext.
    /// </summary>
    public ChangeJournalEffectiveDateWindow()
    {
        InitializeComponent();
    }
}
