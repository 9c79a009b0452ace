/*
 * Window for the state trunkline screen; the view-model constructor sets DataContext before
 * InitializeComponent, the parameterless one sets none.
 */
using CogUiFramework.CogUiBase.CogWindow;

namespace WelraBex.Modules.GeneralLedger
{
  public partial class StateTrunklineWindow : CogBaseWindow
  {
    public StateTrunklineWindow(StateTrunklineViewModel vm) : base(vm)
    {
      DataContext = vm;

      InitializeComponent();
    }

    public StateTrunklineWindow()
    {
      InitializeComponent();
    }
  }
}
