/*
 * A Freezable that holds a ManageLinksViewModel in a ViewModel dependency property, which defaults
 * to null, so XAML can bind to the view model through it.
 */
using System.Windows;
#nullable enable
namespace CogDocumentManager.Modules;

public class ManageLinksViewModelProxy : Freezable
{
    /// <summary>
    /// Freezable requires this override so WPF can create new instances when it clones the proxy.
    /// </summary>
    protected override Freezable CreateInstanceCore()
    {
        return new ManageLinksViewModelProxy();
    }

    public ManageLinksViewModel ViewModel
    {
        get => (ManageLinksViewModel)GetValue(ViewModelProperty);
        set => SetValue(ViewModelProperty, value);
    }

    public static readonly DependencyProperty ViewModelProperty =
        DependencyProperty.Register("ViewModel", typeof(ManageLinksViewModel), typeof(ManageLinksViewModelProxy), new UIPropertyMetadata(null));
}
