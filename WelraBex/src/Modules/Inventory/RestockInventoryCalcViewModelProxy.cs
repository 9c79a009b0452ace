/*
 * Holds a RestockInventoryCalcViewModel in a dependency property on a Freezable. A Freezable
 * placed in XAML resources can take part in bindings, so markup outside the visual tree can reach
 * the view model.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Windows;
using Syncfusion.UI.Xaml.Grid;

namespace WelraBex.Modules.Inventory;

public class RestockInventoryCalcViewModelProxy : Freezable
{
    /// <summary>
    /// Freezable needs this factory to clone or freeze the proxy; it returns an empty proxy, and
    /// WPF's cloning copies the ViewModel value into it.
    /// </summary>
    protected override Freezable CreateInstanceCore() => new RestockInventoryCalcViewModelProxy();

    public RestockInventoryCalcViewModel ViewModel {
        get => (RestockInventoryCalcViewModel)GetValue(ViewModelProperty);
        set => SetValue(ViewModelProperty, value);
    }

    public static readonly DependencyProperty ViewModelProperty =
        DependencyProperty.Register("ViewModel", typeof(RestockInventoryCalcViewModel), typeof(RestockInventoryCalcViewModelProxy), new UIPropertyMetadata());
}
