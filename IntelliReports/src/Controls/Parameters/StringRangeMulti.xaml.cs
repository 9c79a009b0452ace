/*
 * Lets the user build a list of string ranges for a report parameter. A start and an end value are
 * typed or picked in two combo boxes, checked on Add, and appended to ParameterItemList as
 * RangeParameterItem rows that can later be removed. When the parameter has a list SQL statement
 * and editable combos, StartValue and EndValue reconcile the stored dependency-property value with
 * the combo's typed text, so free text that matches no item is still picked up. Combo items are
 * loaded lazily through StringRangeMultiParam.StartDropDown, either on a keypress or when a
 * drop-down opens. While StringRangeMultiParam is null, the value accessors only read and write
 * the stored values.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CogUiFramework.CogUiBase.WpfMessageBox;
using IntelliReports.Model;
using IntelliReports.Modules;
using Galteza.Data.Common;
using Syncfusion.Windows.Controls.Input;
using Syncfusion.Windows.Tools.Controls;

namespace IntelliReports.Controls.Parameters;

public partial class StringRangeMulti
{
    public static readonly DependencyProperty StartValueProperty = DependencyProperty.Register(
        nameof(StartValue), typeof(string), typeof(StringRangeMulti),
        new PropertyMetadata(string.Empty)
    );
    public static readonly DependencyProperty EndValueProperty = DependencyProperty.Register(
        nameof(EndValue), typeof(string), typeof(StringRangeMulti),
        new PropertyMetadata(string.Empty)
    );
    public static readonly DependencyProperty ParameterComboItemsProperty = DependencyProperty.Register(
        nameof(ParameterComboItems), typeof(ObservableCollection<StringItem>), typeof(StringRangeMulti),
        new PropertyMetadata(null)
    );
    public static readonly DependencyProperty ParameterComboItems2Property = DependencyProperty.Register(
        nameof(ParameterComboItems2), typeof(ObservableCollection<StringItem>), typeof(StringRangeMulti),
        new PropertyMetadata(null)
    );

    public static readonly DependencyProperty ParameterItemListProperty = DependencyProperty.Register(
        nameof(ParameterItemList), typeof(ObservableCollection<RangeParameterItem>), typeof(StringRangeMulti),
        new PropertyMetadata(null)
    );
    public static readonly DependencyProperty SelectedParameterItemProperty = DependencyProperty.Register(
        nameof(SelectedParameterItem), typeof(RangeParameterItem), typeof(StringRangeMulti),
        new PropertyMetadata(null)
    );

    /// <summary>
    /// Supplies the ReportParameter settings (ListSqlStatement, IsComboEditable, DataType), the
    /// ClearingParameter flag that the value setters read, and StartDropDown for loading combo
    /// items.
    /// </summary>
    public RvStringRangeMultiParam StringRangeMultiParam { get; set; }

    public string StartValue
    {
        // Only list-backed, editable combos reconcile here. The typed text is returned instead of
        // the stored value when the stored value is empty, or when the text is non-empty and
        // differs from the selected item's DisplayValue (including when nothing is selected). For
        // example, stored "Alpha", selection "Alpha" and text "Alp" return "Alp". WPF bindings to
        // StartValueProperty skip this getter.
        get
        {
            if (string.IsNullOrEmpty(StringRangeMultiParam?.ReportParameter.ListSqlStatement))
            {
                return (string) GetValue(StartValueProperty);
            }

            if (!StringRangeMultiParam.ReportParameter.IsComboEditable)
            {
                return (string) GetValue(StartValueProperty);
            }

            var res = (string) GetValue(StartValueProperty);
            if (string.IsNullOrEmpty(res) || comboBoxStart.Text != string.Empty &&
                ((StringItem) comboBoxStart.SelectedItem)?.DisplayValue != comboBoxStart.Text)
            {
                res = comboBoxStart.Text;
            }

            return res;
        }
        set
        {
            if (string.IsNullOrEmpty(StringRangeMultiParam?.ReportParameter.ListSqlStatement))
            {
                SetValue(StartValueProperty, value);
                return;
            }

            if (!StringRangeMultiParam.ReportParameter.IsComboEditable)
            {
                SetValue(StartValueProperty, value);
                return;
            }

            // Outside clearing, an empty value is replaced by the combo text. A non-empty value is
            // also replaced when typed text differs from a present selection, so setting "Beta"
            // while "Alp" is typed over the selection "Alpha" stores "Alp".
            if (string.IsNullOrEmpty(value) && !StringRangeMultiParam.ClearingParameter || !string.IsNullOrEmpty(value)
                                                                                         && comboBoxStart.Text !=
                                                                                         string.Empty
                                                                                         && comboBoxStart.SelectedItem !=
                                                                                         null
                                                                                         && ((StringItem)
                                                                                             comboBoxStart.SelectedItem)
                                                                                         ?.DisplayValue !=
                                                                                         comboBoxStart.Text)
            {
                value = comboBoxStart.Text;
            }

            SetValue(StartValueProperty, value);
            // During clearing the box is emptied. Otherwise the box is rewritten from the getter
            // when it is empty or no longer matches the selection, so the box and the stored value
            // agree.
            if (StringRangeMultiParam.ClearingParameter)
            {
                comboBoxStart.Text = string.Empty;
            }
            else if (string.IsNullOrEmpty(comboBoxStart.Text)
                     || (comboBoxStart.SelectedItem as StringItem)?.DisplayValue != comboBoxStart.Text)
            {
                comboBoxStart.Text = StartValue;
            }
        }
    }

    public string EndValue
    {
        // Same reconciliation as StartValue, applied to comboBoxEnd and EndValueProperty.
        get
        {
            if (string.IsNullOrEmpty(StringRangeMultiParam?.ReportParameter.ListSqlStatement))
            {
                return (string) GetValue(EndValueProperty);
            }

            if (!StringRangeMultiParam.ReportParameter.IsComboEditable)
            {
                return (string) GetValue(EndValueProperty);
            }

            var res = (string) GetValue(EndValueProperty);
            if (string.IsNullOrEmpty(res)
                || comboBoxEnd.Text != string.Empty
                && ((StringItem) comboBoxEnd.SelectedItem)?.DisplayValue != comboBoxEnd.Text)
            {
                res = comboBoxEnd.Text;
            }

            return res;
        }
        set
        {
            if (string.IsNullOrEmpty(StringRangeMultiParam?.ReportParameter.ListSqlStatement))
            {
                SetValue(EndValueProperty, value);
                return;
            }

            if (!StringRangeMultiParam.ReportParameter.IsComboEditable)
            {
                SetValue(EndValueProperty, value);
                return;
            }

            // Same replacement rule as the StartValue setter, using the end combo's text and
            // selection.
            if (string.IsNullOrEmpty(value) && !StringRangeMultiParam.ClearingParameter || !string.IsNullOrEmpty(value)
                && comboBoxEnd.Text != string.Empty
                && comboBoxEnd.SelectedItem != null
                && ((StringItem) comboBoxEnd.SelectedItem)?.DisplayValue != comboBoxEnd.Text)
            {
                value = comboBoxEnd.Text;
            }

            SetValue(EndValueProperty, value);
            if (StringRangeMultiParam.ClearingParameter)
            {
                comboBoxEnd.Text = string.Empty;
            }
            else if (string.IsNullOrEmpty(comboBoxEnd.Text)
                     || (comboBoxEnd.SelectedItem as StringItem)?.DisplayValue != comboBoxEnd.Text)
            {
                comboBoxEnd.Text = EndValue;
            }
        }
    }

    public ObservableCollection<StringItem> ParameterComboItems
    {
        get => (ObservableCollection<StringItem>) GetValue(ParameterComboItemsProperty);
        set => SetValue(ParameterComboItemsProperty, value);
    }

    public ObservableCollection<StringItem> ParameterComboItems2
    {
        get => (ObservableCollection<StringItem>) GetValue(ParameterComboItems2Property);
        set => SetValue(ParameterComboItems2Property, value);
    }

    public ObservableCollection<RangeParameterItem> ParameterItemList
    {
        get => (ObservableCollection<RangeParameterItem>) GetValue(ParameterItemListProperty);
        set => SetValue(ParameterItemListProperty, value);
    }

    public RangeParameterItem SelectedParameterItem
    {
        get => (RangeParameterItem) GetValue(SelectedParameterItemProperty);
        set => SetValue(SelectedParameterItemProperty, value);
    }

    public StringRangeMulti()
    {
        // The list is created per instance because a metadata default would be one collection
        // shared by every control. It is created before InitializeComponent, so it already exists
        // when the XAML elements are built.
        SetValue(ParameterItemListProperty, new ObservableCollection<RangeParameterItem>());

        InitializeComponent();
    }

    private void comboBox_KeyDownProcess(object sender, KeyEventArgs e)
    {
        // The base check decides whether the key is allowed at all; a rejected key is marked
        // handled.
        if (ComboBox_KeyDownProcessBase(e.Key))
        {
            if (e.Key == Key.Back)
            {
                // Backspace on a non-editable combo, or with no parameter set, clears the whole
                // value of whichever combo raised the event, found by its element Name.
                if (StringRangeMultiParam?.ReportParameter.IsComboEditable != true)
                {
                    if (((ComboBox) sender).Name == "comboBoxStart")
                    {
                        StartValue = string.Empty;
                        return;
                    }

                    if (((ComboBox) sender).Name == "comboBoxEnd")
                    {
                        EndValue = string.Empty;
                        return;
                    }
                }
                else if (e.Key != Key.Tab && ParameterComboItems == null)
                {
                    // With editable combos, Backspace only triggers the item load while
                    // ParameterComboItems is still null.
                    StringRangeMultiParam.StartDropDown(StaticData.SqlConnectionString);
                }
            }
            else if (e.Key != Key.Tab && ParameterComboItems == null && StringRangeMultiParam != null)
            {
                // Any other key except Tab starts the item load, until ParameterComboItems is set.
                StringRangeMultiParam.StartDropDown(StaticData.SqlConnectionString);
            }
        }
        else
        {
            e.Handled = true;
        }
    }

    private void comboBox_PreviewKeyDownProcess(object sender, KeyEventArgs e)
    {
        if (ComboBox_PreviewKeyDownProcessBase(e.Key))
        {
            // Keys that pass the preview check get the full KeyDown handling here, at preview
            // time.
            comboBox_KeyDownProcess(sender, e);
        }
    }

    private void addbtn_Click(object sender, RoutedEventArgs e)
    {
        // Both No Value boxes may not be checked together; both are reset and nothing is added.
        if (NoStartValue & NoEndValue)
        {
            WpfMessageBox.Show(null, "Only one (No Value) box may be checked", "Validation problem",
                MessageBoxButton.OK, MessageBoxImage.Warning);
            NoStartValue = false;
            NoEndValue = false;
            return;
        }

        // These are read through the accessors, so text typed into an editable combo, not only the
        // selected item, becomes the range.
        var start = StartValue;
        var end = EndValue;

        // The comparison is ordinal and ignores case. "Zeta" against "alpha" compares 'z' with
        // 'a', so the range is rejected and only the end is cleared. Number and currency values
        // are compared by their numeric value instead.
        if (!NoStartValue && !NoEndValue && StartAfterEnd(start, end))
        {
            WpfMessageBox.Show("The starting value cannot be greater than the ending value",
                "Validation Problem",
                MessageBoxButton.OK, MessageBoxImage.Warning);
            EndValue = string.Empty;
            return;
        }

        // A start is required unless No Start is checked, and an end is required unless No End is
        // checked.
        if (string.IsNullOrEmpty(start) && !NoStartValue)
        {
            WpfMessageBox.Show("You must specify a starting value",
                "Validation Problem",
                MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        if (string.IsNullOrEmpty(end) && !NoEndValue)
        {
            WpfMessageBox.Show("You must specify an ending value",
                "Validation Problem",
                MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        var rangeItem = new RangeParameterItem
        {
            EndText = end,
            StartText = start,
            NoStartCheck = NoStartValue,
            NoEndCheck = NoEndValue
        };
        // ItemAdd repeats the order check and builds DisplayText before adding the row.
        ItemAdd(rangeItem);

        // The combo text must be cleared before the values. Outside clearing, the setters turn an
        // empty value into the current combo text, so clearing the values first would store the
        // typed text again.
        if (!string.IsNullOrEmpty(StringRangeMultiParam?.ReportParameter.ListSqlStatement))
        {
            comboBoxStart.Text = string.Empty;
            comboBoxEnd.Text = string.Empty;
        }

        NoEndValue = false;
        NoStartValue = false;
        EndValue = string.Empty;
        StartValue = string.Empty;
    }

    /// <summary>
    /// The row whose Remove button was clicked, found through its DataContext, is removed first;
    /// otherwise the selected row.
    /// </summary>
    private void delbtn_Click(object sender, RoutedEventArgs e)
    {
        var clickedItem = (e.Source as Button)?.DataContext as RangeParameterItem;
        if (clickedItem != null)
        {
            ParameterItemList.Remove(clickedItem);
        }
        else if (SelectedParameterItem != null)
        {
            ParameterItemList.Remove(SelectedParameterItem);
        }
    }

    /// <summary>
    /// Can be called from code as well as from the Add button, so it validates again. The flags
    /// only change the shown text to "No Start" or "No End"; StartText and EndText keep what was
    /// passed.
    /// </summary>
    public void ItemAdd(RangeParameterItem rangeItem)
    {
        var start = rangeItem.StartText;
        var end = rangeItem.EndText;
        var nostart = rangeItem.NoStartCheck;
        var noend = rangeItem.NoEndCheck;

        if (nostart)
        {
            start = "No Start";
        }

        if (noend)
        {
            end = "No End";
        }

        // A reversed range with both ends given is refused with a warning and not added. For a
        // number parameter, "100" thru "20" is refused because 100 > 20; for a text parameter it
        // passes because '1' sorts before '2'.
        if (!nostart && !noend && StartAfterEnd(start, end))
        {
            WpfMessageBox.Show("The starting value cannot be greater than the ending value",
                "Validation Problem",
                MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        // For example, start "A" with No End checked shows "[  A  Thru  No End  ]".
        rangeItem.DisplayText = $"[  {start}  Thru  {end}  ]";
        ParameterItemList.Add(rangeItem);
    }

    /// <summary>
    /// True when start sorts after end: by numeric value for number and currency parameters whose
    /// texts both parse, otherwise as text (ordinal, ignoring case).
    /// </summary>
    private bool StartAfterEnd(string start, string end) =>
        StringRangeMultiParam?.ReportParameter.DataType is ReportParameterDefinition.DataTypeKind.NumberParameter or ReportParameterDefinition.DataTypeKind.CurrencyParameter
        && decimal.TryParse(start, out var startNumber) && decimal.TryParse(end, out var endNumber)
            ? startNumber > endNumber
            : string.Compare(start, end, StringComparison.OrdinalIgnoreCase) > 0;

    private void ReportParameterControlBase_Loaded(object sender, RoutedEventArgs e)
    {
        // Only required parameters get a caption in RequiredTitleColor.
        if (!IsRequired)
        {
            return;
        }

        titlecaption.Foreground = RequiredTitleColor;
    }

    private void comboBox_DropDownClosed(object sender, EventArgs e)
    {
        MoveSelectionToHome(sender);
    }

    private void comboBox_OnDropDownOpened(object sender, EventArgs e)
    {
        // Loads items when the list is null or empty, whereas the key handler only reloads when it
        // is null.
        if (StringRangeMultiParam != null && ParameterComboItems is not {Count: > 0})
        {
            StringRangeMultiParam.StartDropDown(StaticData.SqlConnectionString);
        }
    }

    private void comboBox_LostFocus(object sender, RoutedEventArgs e)
    {
        MoveSelectionToHome(sender);
    }

    private void comboBoxStart_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
        // Leaving an editable, list-backed combo with neither text nor a selection clears the
        // stored start. The setter falls back to the empty combo text, so an earlier value such as
        // "X" becomes empty.
        if (!string.IsNullOrEmpty(StringRangeMultiParam?.ReportParameter.ListSqlStatement)
            && string.IsNullOrEmpty(comboBoxStart.Text) && comboBoxStart.SelectedItem == null &&
            StringRangeMultiParam.ReportParameter.IsComboEditable)
        {
            StartValue = string.Empty;
        }
    }

    private void comboBoxEnd_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
        // Same rule for the end combo and EndValue.
        if (!string.IsNullOrEmpty(StringRangeMultiParam?.ReportParameter.ListSqlStatement)
            && string.IsNullOrEmpty(comboBoxEnd.Text) && comboBoxEnd.SelectedItem == null &&
            StringRangeMultiParam.ReportParameter.IsComboEditable)
        {
            EndValue = string.Empty;
        }
    }

    private void comboBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
        // Same test as the two handlers above, applied to whichever combo raised the event.
        if (!string.IsNullOrEmpty(StringRangeMultiParam?.ReportParameter.ListSqlStatement)
            && string.IsNullOrEmpty(((ComboBox) sender).Text) && ((ComboBox) sender).SelectedItem == null
            && StringRangeMultiParam.ReportParameter.IsComboEditable)
        {
            switch (sender.GetType().Name)
            {
                case "comboBoxStart":
                    StartValue = string.Empty;
                    break;
                case "comboBoxEnd":
                    EndValue = string.Empty;
                    break;
            }
        }
    }
}
