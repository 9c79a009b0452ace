using System.Windows;
using System.Windows.Controls;

namespace CogUiFramework.CogUiBase.CogWindow;

/// <summary>A horizontal rule as tall as its Height, drawn in the system's dark control colour.</summary>
public class HRule : Border
{
    public HRule()
    {
        SetResourceReference(BackgroundProperty, SystemColors.ControlDarkBrushKey);
        IsEnabledChanged += (_, e) => Opacity = (bool)e.NewValue ? 1.0 : 0.4;
    }
}
