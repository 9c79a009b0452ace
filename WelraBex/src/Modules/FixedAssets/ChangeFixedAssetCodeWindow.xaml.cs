/*
 * Window for changing fixed asset codes; the view-model constructor sets DataContext before
 * InitializeComponent.
 */
using CogUiFramework.CogUiBase.CogWindow;

namespace WelraBex.Modules.FixedAssets
{
  public partial class ChangeFixedAssetCodeWindow : CogBaseWindow
  {
    public ChangeFixedAssetCodeWindow(ChangeFixedAssetCodeViewModel vm) : base(vm)
    {
      DataContext = vm;

      InitializeComponent();
    }

    public ChangeFixedAssetCodeWindow()
    {
      InitializeComponent();
    }
  }
}
