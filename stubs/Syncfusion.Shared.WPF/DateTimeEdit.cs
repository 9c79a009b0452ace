// Stand-in for Syncfusion.Windows.Shared.DateTimeEdit and DateTimePattern (Syncfusion.Shared.WPF):
// a DatePicker whose nullable DateTime follows SelectedDate, kept inside MinDateTime..MaxDateTime.
// DateTimeChanged is raised with the dependency-property change arguments, SelectionChanged as a
// routed event when the date changes.
using System.Windows;
using System.Windows.Controls;

namespace Syncfusion.Windows.Shared;

public enum DateTimePattern
{
    ShortDate,
    DateTime,
    CustomPattern
}

/// <summary>
/// Derived from DatePicker here, so the date is shown and picked through DatePicker's own text box
/// and calendar, whereas Syncfusion's DateTimeEdit is a masked text editor with its own drop-down
/// calendar.
/// </summary>
public class DateTimeEdit : DatePicker
{
    private bool _syncing;

    public DateTimeEdit()
    {
        SelectedDateChanged += (_, _) =>
        {
            if (_syncing)
                return;
            _syncing = true;
            DateTime = SelectedDate;
            _syncing = false;
        };
    }

    public static readonly DependencyProperty DateTimeProperty =
        DependencyProperty.Register(nameof(DateTime), typeof(DateTime?), typeof(DateTimeEdit),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnDateTimeChanged, CoerceDateTime));
    public DateTime? DateTime
    {
        get => (DateTime?)GetValue(DateTimeProperty);
        set => SetValue(DateTimeProperty, value);
    }

    public static readonly RoutedEvent SelectionChangedEvent =
        EventManager.RegisterRoutedEvent(nameof(SelectionChanged), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DateTimeEdit));
    public event RoutedEventHandler SelectionChanged
    {
        add => AddHandler(SelectionChangedEvent, value);
        remove => RemoveHandler(SelectionChangedEvent, value);
    }

    /// <summary>Raised after DateTime changed, with the old and new value.</summary>
    public event PropertyChangedCallback DateTimeChanged;

    private static object CoerceDateTime(DependencyObject d, object baseValue)
    {
        var edit = (DateTimeEdit)d;
        if (baseValue is not System.DateTime date)
            return edit.IsEmptyDateEnabled ? edit.NullValue : baseValue;
        if (date < edit.MinDateTime)
            return edit.MinDateTime;
        if (date > edit.MaxDateTime)
            return edit.MaxDateTime;
        return date;
    }

    private static void OnDateTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var edit = (DateTimeEdit)d;
        if (!edit._syncing)
        {
            edit._syncing = true;
            edit.SelectedDate = (DateTime?)e.NewValue;
            edit._syncing = false;
        }
        edit.DateTimeChanged?.Invoke(d, e);
        edit.RaiseEvent(new RoutedEventArgs(SelectionChangedEvent, edit));
    }

    public static readonly DependencyProperty PatternProperty =
        DependencyProperty.Register(nameof(Pattern), typeof(DateTimePattern), typeof(DateTimeEdit), new PropertyMetadata(DateTimePattern.ShortDate));
    /// <summary>
    /// Nothing reads Pattern here, so the shown format stays DatePicker's own; in Syncfusion it
    /// chooses how the date is displayed and edited.
    /// </summary>
    public DateTimePattern Pattern
    {
        get => (DateTimePattern)GetValue(PatternProperty);
        set => SetValue(PatternProperty, value);
    }

    public static readonly DependencyProperty NullValueProperty =
        DependencyProperty.Register(nameof(NullValue), typeof(DateTime?), typeof(DateTimeEdit), new PropertyMetadata(null));
    public DateTime? NullValue
    {
        get => (DateTime?)GetValue(NullValueProperty);
        set => SetValue(NullValueProperty, value);
    }

    public static readonly DependencyProperty MinDateTimeProperty =
        DependencyProperty.Register(nameof(MinDateTime), typeof(DateTime), typeof(DateTimeEdit), new PropertyMetadata(System.DateTime.MinValue, OnRangeChanged));
    public DateTime MinDateTime
    {
        get => (DateTime)GetValue(MinDateTimeProperty);
        set => SetValue(MinDateTimeProperty, value);
    }

    public static readonly DependencyProperty MaxDateTimeProperty =
        DependencyProperty.Register(nameof(MaxDateTime), typeof(DateTime), typeof(DateTimeEdit), new PropertyMetadata(System.DateTime.MaxValue, OnRangeChanged));
    public DateTime MaxDateTime
    {
        get => (DateTime)GetValue(MaxDateTimeProperty);
        set => SetValue(MaxDateTimeProperty, value);
    }

    private static void OnRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var edit = (DateTimeEdit)d;
        edit.DisplayDateStart = edit.MinDateTime == System.DateTime.MinValue ? null : edit.MinDateTime;
        edit.DisplayDateEnd = edit.MaxDateTime == System.DateTime.MaxValue ? null : edit.MaxDateTime;
        edit.CoerceValue(DateTimeProperty);
    }

    public static readonly DependencyProperty IsEmptyDateEnabledProperty =
        DependencyProperty.Register(nameof(IsEmptyDateEnabled), typeof(bool), typeof(DateTimeEdit), new PropertyMetadata(true));
    public bool IsEmptyDateEnabled
    {
        get => (bool)GetValue(IsEmptyDateEnabledProperty);
        set => SetValue(IsEmptyDateEnabledProperty, value);
    }

    public static readonly DependencyProperty CanEditProperty =
        DependencyProperty.Register(nameof(CanEdit), typeof(bool), typeof(DateTimeEdit), new PropertyMetadata(true));
    /// <summary>
    /// Nothing reads CanEdit here, so typing into the date is never blocked; in Syncfusion, false
    /// stops the date being edited by typing.
    /// </summary>
    public bool CanEdit
    {
        get => (bool)GetValue(CanEditProperty);
        set => SetValue(CanEditProperty, value);
    }

    // Look-and-feel settings of the Syncfusion editor that a DatePicker has no counterpart for;
    // they are kept so bindings and initialisers work.
    public string CustomPattern { get; set; }
    /// <summary>
    /// Nothing reads these plain properties here; NoneDateText, for one, shows no text for an empty
    /// date, whereas Syncfusion displays it when the date is null.
    /// </summary>
    public string NoneDateText { get; set; }
    public bool EnableBackspaceKey { get; set; }
    public bool EnableDeleteKey { get; set; }
    public bool EnableMouseWheelEdit { get; set; }
    public bool ShowMaskOnNullValue { get; set; }
    public bool SelectWholeContent { get; set; }
    public bool EnableAlphaKeyNavigation { get; set; }
    public bool IsVisibleRepeatButton { get; set; }
}
