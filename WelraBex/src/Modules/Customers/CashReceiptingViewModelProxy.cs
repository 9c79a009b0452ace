using System.Windows;

namespace WelraBex.Modules.Customers;

/// <summary>
/// A Freezable in the window resources inherits the window's DataContext, which lets grid cell
/// templates reach the view model through a StaticResource.
/// </summary>
public class CashReceiptingViewModelProxy : Freezable
{
    /// <summary>
    /// Freezable requires this override to create copies of the proxy.
    /// </summary>
    protected override Freezable CreateInstanceCore()
    {
        return new CashReceiptingViewModelProxy();
    }

    //Using a DependencyProperty as the backing store for ViewModel.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register("ViewModel", typeof(CashReceiptingViewModel), typeof(CashReceiptingViewModelProxy), new UIPropertyMetadata(null));

    public CashReceiptingViewModel ViewModel
    {
        get { return (CashReceiptingViewModel)GetValue(ViewModelProperty); }
        set { SetValue(ViewModelProperty, value); }
    }
}
