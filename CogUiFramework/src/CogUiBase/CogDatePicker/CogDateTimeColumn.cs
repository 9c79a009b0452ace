using System.Windows;
using Syncfusion.UI.Xaml.Grid;

namespace CogUiFramework.CogUiBase.CogDatePicker;

/// <summary>Date column whose cells show their value in the .NET date format Format.</summary>
public class CogDateTimeColumn : GridDateTimeColumn
{
    public static readonly DependencyProperty FormatProperty = DependencyProperty.Register(nameof(Format), typeof(string),
        typeof(CogDateTimeColumn), new PropertyMetadata(null, (d, e) => ((CogDateTimeColumn)d).FormatString = e.NewValue as string));
    public string Format
    {
        get => (string)GetValue(FormatProperty);
        set => SetValue(FormatProperty, value);
    }
}
