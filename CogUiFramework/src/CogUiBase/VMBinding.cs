using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace CogUiFramework.CogUiBase;

/// <summary>
/// A binding to a property of the window's view model (the DataContext of the window holding the
/// element), wherever the element sits: {cog:VMBinding Items} or &lt;cog:VMBinding Path="Selected"
/// Mode="TwoWay"/&gt;.
/// </summary>
[MarkupExtensionReturnType(typeof(object))]
public class VMBinding : MarkupExtension
{
    public VMBinding()
    {
    }

    public VMBinding(string path)
    {
        Path = path;
    }

    [ConstructorArgument("path")]
    public string Path { get; set; } = string.Empty;

    public BindingMode Mode { get; set; } = BindingMode.Default;

    public override object ProvideValue(IServiceProvider serviceProvider)
    {
        var path = string.IsNullOrEmpty(Path) ? "DataContext" : "DataContext." + Path;
        var binding = new Binding(path)
        {
            Mode = Mode,
            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(Window), 1)
        };
        return binding.ProvideValue(serviceProvider);
    }
}
