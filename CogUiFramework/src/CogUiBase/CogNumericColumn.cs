/*
 * Numeric column that formats its cells through the binding's StringFormat, rebuilt when Format
 * changes.
 */
using System.Windows;
using System.Windows.Data;
using Syncfusion.UI.Xaml.Grid;

namespace CogUiFramework.CogUiBase;

/// <summary>Numeric column whose cells show their value in the .NET number format Format.</summary>
public class CogNumericColumn : GridNumericColumn
{
    public static readonly DependencyProperty FormatProperty = DependencyProperty.Register(nameof(Format), typeof(string),
        typeof(CogNumericColumn), new PropertyMetadata(null, (d, _) => ((CogNumericColumn)d).RefreshBinding()));
    public string Format
    {
        get => (string)GetValue(FormatProperty);
        set => SetValue(FormatProperty, value);
    }

    protected override void ConfigureBinding(Binding binding)
    {
        base.ConfigureBinding(binding);
        // Format "N2" becomes "{0:N2}"; null or empty Format leaves the base binding's
        // StringFormat as it is.
        if (!string.IsNullOrEmpty(Format))
            binding.StringFormat = "{0:" + Format + "}";
    }
}
