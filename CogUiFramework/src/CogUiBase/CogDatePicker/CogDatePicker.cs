/*
 * Mirrors the picker's SelectedDate into Value and back. Value changes set SelectedDate; picking a
 * date writes Value, and equal values raise no change, so the loop stops.
 */
using System.Windows;
using System.Windows.Controls;

namespace CogUiFramework.CogUiBase.CogDatePicker;

/// <summary>Date picker whose Value binds two-way by default and follows the picked date.</summary>
public class CogDatePicker : DatePicker
{
    public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(DateTime?),
        typeof(CogDatePicker), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
            (d, e) => ((CogDatePicker)d).SelectedDate = (DateTime?)e.NewValue));
    public DateTime? Value
    {
        get => (DateTime?)GetValue(ValueProperty);
        set => SetValue(ValueProperty, value);
    }

    /// <summary>
    /// Base first, so SelectedDate already holds the new date here.
    /// </summary>
    protected override void OnSelectedDateChanged(SelectionChangedEventArgs e)
    {
        base.OnSelectedDateChanged(e);
        Value = SelectedDate;
    }
}
