/*
 * Holds a PreventiveMaintenanceViewModel in a dependency property on a Freezable. Placed as a XAML
 * resource, a Freezable can inherit a data context, so elements outside the visual tree can bind
 * to the view model through it.
 */
using System.Windows;
using Syncfusion.Windows.Tools.Controls;

namespace WelraBex.Modules.Equipment;
public class PreventiveMaintenanceViewModelProxy : Freezable
{
    public static readonly DependencyProperty ViewModelProperty = DependencyProperty
        .Register(nameof(ViewModel), 
                typeof(PreventiveMaintenanceViewModel),
                typeof(PreventiveMaintenanceViewModelProxy),  
                new UIPropertyMetadata(null));


    public PreventiveMaintenanceViewModel ViewModel
    {
        get { return (PreventiveMaintenanceViewModel)GetValue(ViewModelProperty); }
        set { SetValue(ViewModelProperty, value); }
    }

    /// <summary>
    /// Freezable requires this override to create new instances when cloning.
    /// </summary>
    protected override Freezable CreateInstanceCore()
    {
        return new PreventiveMaintenanceViewModelProxy();
    }
}
