/*
 * A WPF control for a string range report parameter, holding a start and an end value typed or
 * picked in two combo boxes. Both values live in dependency properties. When StringRangeParam has
 * a list SQL statement and an editable combo, the getters and setters reconcile the stored value
 * with the combo's free text. Key, drop-down and focus handlers clear values, ask StringRangeParam
 * to load list items with the shared connection string, and move the caret home through base-class
 * helpers. While StringRangeParam is null, the properties act as plain dependency properties.
 */
using IntelliReports.Model;
using IntelliReports.Modules;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace IntelliReports.Controls.Parameters;

/// <summary>
/// Interaction logic for StringRange.xaml
/// </summary>
public partial class StringRange : ReportParameterControlBase
{
    #region Parameter properties

    #region Start value

    /// <summary>
    /// Defaults to an empty string rather than null, so a fresh control reads "" until something is
    /// set.
    /// </summary>
    public static readonly DependencyProperty StartValueProperty =
                DependencyProperty.Register("StartValue", typeof(string), typeof(StringRange),
                new PropertyMetadata(string.Empty));

    public string StartValue
    {
        get
        {
            // With no list SQL, or no StringRangeParam, the value is just the stored dependency
            // property.
            if (string.IsNullOrEmpty(StringRangeParam?.ReportParameter.ListSqlStatement))
            return (string)GetValue(StartValueProperty);

            if (!StringRangeParam.ReportParameter.IsComboEditable)
                return (string)GetValue(StartValueProperty);

            // Handle editable combo boxes
            var value = (string)GetValue(StartValueProperty);
            // Typed text wins when nothing is stored yet, or when the combo's text no longer
            // matches the selected item. For example, with "Apple" selected and the text edited to
            // "App", the getter returns "App". With no selected item, the null-conditional gives
            // null, which never equals non-empty text, so typed text is returned.
            if (string.IsNullOrEmpty(value) ||
                (comboBoxStart.Text != string.Empty && ((StringItem)comboBoxStart.SelectedItem)?.DisplayValue != comboBoxStart.Text))
            {
                value = comboBoxStart.Text;
            }

            return value;
        }

        set
        {
            if (string.IsNullOrEmpty(StringRangeParam?.ReportParameter.ListSqlStatement))
                SetValue(StartValueProperty, value);
            else
            {
                // Non-editable list combos store the assigned value unchanged.
                if (!StringRangeParam.ReportParameter.IsComboEditable)
                    SetValue(StartValueProperty, value);
                else
                {
                    // Handle clearing
                    if ((string.IsNullOrEmpty(value) && !StringRangeParam.ClearingParameter) ||
                        (!string.IsNullOrEmpty(value) && (comboBoxStart.Text != string.Empty && comboBoxStart.SelectedItem != null &&
                        ((StringItem)comboBoxStart.SelectedItem)?.DisplayValue != comboBoxStart.Text)))
                    {
                        // An empty value outside a clear keeps whatever the user typed. A
                        // non-empty value is overridden by typed text that differs from the
                        // selected item's display.
                        value = comboBoxStart.Text;
                    }

                    // Set the value
                    SetValue(StartValueProperty, value);

                    // Only update text if it's different
                    if (StringRangeParam.ClearingParameter)
                        comboBoxStart.Text = string.Empty;
                    else if (string.IsNullOrEmpty(comboBoxStart.Text) ||
                             (comboBoxStart.SelectedItem as StringItem)?.DisplayValue != comboBoxStart.Text)
                    {
                        // Reads back through the getter, so the text shown is the reconciled value
                        // and not necessarily the raw assignment.
                        comboBoxStart.Text = StartValue;
                    }
                }
            }
        }
    }

    #endregion

    #region End value

    /// <summary>
    /// Mirrors the start value property for the end of the range, with the same empty-string
    /// default.
    /// </summary>
    public static readonly DependencyProperty EndValueProperty =
            DependencyProperty.Register("EndValue", typeof(string), typeof(StringRange),
                                        new PropertyMetadata(string.Empty));
    public string EndValue
    {
        get
        {
            // The same three-way branch as StartValue, applied to comboBoxEnd.
            if (string.IsNullOrEmpty(StringRangeParam?.ReportParameter.ListSqlStatement))
                return (string)GetValue(EndValueProperty);

            if (!StringRangeParam.ReportParameter.IsComboEditable)
                return (string)GetValue(EndValueProperty);

            // Handle editable combo boxes
            var value = (string)GetValue(EndValueProperty);
            // For example, with no selection and "Z" typed into comboBoxEnd, the cast yields null,
            // which differs from "Z", so "Z" is returned.
            if (string.IsNullOrEmpty(value) ||
                (comboBoxEnd.Text != string.Empty && ((StringItem)comboBoxEnd.SelectedItem)?.DisplayValue != comboBoxEnd.Text))
            {
                value = comboBoxEnd.Text;
            }

            return value;
        }

        set
        {
            if (string.IsNullOrEmpty(StringRangeParam?.ReportParameter.ListSqlStatement))
                SetValue(EndValueProperty, value);
            else
            {
                // Matches the StartValue setter. A clear blanks comboBoxEnd's text; otherwise the
                // text is refreshed from the getter when it is empty or differs from the selected
                // item.
                if (!StringRangeParam.ReportParameter.IsComboEditable)
                    SetValue(EndValueProperty, value);
                else
                {
                    // Handle clearing
                    if ((string.IsNullOrEmpty(value) && !StringRangeParam.ClearingParameter) ||
                        (!string.IsNullOrEmpty(value) && (comboBoxEnd.Text != string.Empty && comboBoxEnd.SelectedItem != null &&
                        ((StringItem)comboBoxEnd.SelectedItem)?.DisplayValue != comboBoxEnd.Text)))
                    {
                        value = comboBoxEnd.Text;
                    }

                    // Set the value
                    SetValue(EndValueProperty, value);

                    // Only update text if it's different
                    if (StringRangeParam.ClearingParameter)
                        comboBoxEnd.Text = string.Empty;
                    else if (string.IsNullOrEmpty(comboBoxEnd.Text) ||
                             (comboBoxEnd.SelectedItem as StringItem)?.DisplayValue != comboBoxEnd.Text)
                    {
                        comboBoxEnd.Text = EndValue;
                    }
                }
            }
        }
    }

    #endregion

    /// <summary>
    /// Registered with no default metadata, so it stays null until assigned.
    /// </summary>
    public static readonly DependencyProperty RangeProperty =
            DependencyProperty.Register("Range", typeof(RangeParameterItem), typeof(StringRange));

    public RangeParameterItem Range
    {
        get { return (RangeParameterItem)GetValue(RangeProperty); }
        set { SetValue(RangeProperty, value); }
    }

    #region Custom parameter properties


    /// <summary>
    /// A plain CLR property, not a dependency property. It must be assigned before the list,
    /// editable and clearing branches above take effect.
    /// </summary>
    public RvStringRangeParam StringRangeParam { get; set; }
    #endregion

    /// <summary>
    /// The key and drop-down handlers test only this collection, not ParameterComboItems2, when
    /// deciding whether to start loading.
    /// </summary>
    public static readonly DependencyProperty ParameterComboItemsProperty =
                DependencyProperty.Register("ParameterComboItems", typeof(ObservableCollection<StringItem>), typeof(StringRange));

    public ObservableCollection<StringItem> ParameterComboItems
    {
        get { return (ObservableCollection<StringItem>)GetValue(ParameterComboItemsProperty); }
        set { SetValue(ParameterComboItemsProperty, value); }
    }

    public static readonly DependencyProperty ParameterComboItems2Property =
                DependencyProperty.Register("ParameterComboItems2", typeof(ObservableCollection<StringItem>), typeof(StringRange));

    public ObservableCollection<StringItem> ParameterComboItems2
    {
        get { return (ObservableCollection<StringItem>)GetValue(ParameterComboItems2Property); }
        set { SetValue(ParameterComboItems2Property, value); }
    }

    #endregion

    public StringRange()
    {
        InitializeComponent();
    }

    /// <summary>
    /// When the base check rejects the key, the event is marked handled so the combo box never sees
    /// it.
    /// </summary>
    private void comboBox_KeyDownProcess(object sender, KeyEventArgs e)
    {
        if (ComboBox_KeyDownProcessBase(e.Key))
        {
            // Backspace on a non-editable combo clears the whole value of whichever box raised it,
            // matched by control name, since its text cannot be edited character by character.
            if (e.Key == Key.Back && StringRangeParam?.ReportParameter.IsComboEditable != true)
            {
                switch (((ComboBox)sender).Name)
                {
                    case "comboBoxStart":
                        StartValue = string.Empty;
                        break;

                    case "comboBoxEnd":
                        EndValue = string.Empty;
                        break;
                }
            }
            else if (e.Key != Key.Tab && ParameterComboItems == null && StringRangeParam != null)
            {
                // Any other key except Tab starts loading list items, but only while no item
                // collection exists.
                StringRangeParam.StartDropDown(Galteza.Data.Common.StaticData.SqlConnectionString);
            }
        }
        else
            e.Handled = true;
    }



    /// <summary>
    /// Runs the base preview filter first, then the same logic as the key-down handler, so accepted
    /// keys are processed at the preview stage.
    /// </summary>
    private void comboBox_PreviewKeyDownProcess(object sender, KeyEventArgs e)
    {
        if (ComboBox_PreviewKeyDownProcessBase(e.Key))
            comboBox_KeyDownProcess(sender, e);
    }

    private void ReportParameterControlBase_Loaded(object sender, RoutedEventArgs e)
    {
        // Only required parameters get their caption recoloured; others keep the default
        // foreground.
        if (!IsRequired) return;

        titlecaption.Foreground = RequiredTitleColor;
    }

    private void comboBox_DropDownClosed(object sender, EventArgs e)
    {
        MoveSelectionToHome(sender);
    }

    private void comboBox_OnDropDownOpened(object sender, EventArgs e)
    {
        // Loads items when the list is missing or empty, so opening the drop-down a second time
        // does not reload a filled list.
        if (StringRangeParam != null && (ParameterComboItems == null || ParameterComboItems.Count == 0))
        {
            StringRangeParam.StartDropDown(Galteza.Data.Common.StaticData.SqlConnectionString);
        }
    }

    private void comboBox_LostFocus(object sender, RoutedEventArgs e)
    {
        MoveSelectionToHome(sender);
    }

    private void comboBoxStart_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
        if (!string.IsNullOrEmpty(StringRangeParam?.ReportParameter.ListSqlStatement))
        {
            // An empty text with no selection on an editable list combo stores an empty start
            // value. Through the setter, a non-clearing empty value is replaced by the combo text,
            // which is itself empty, so "" is stored.
            if (string.IsNullOrEmpty(comboBoxStart.Text) && comboBoxStart.SelectedItem == null)
            {
                if (StringRangeParam.ReportParameter.IsComboEditable)
                    StartValue = string.Empty;

            }
        }
    }

    private void comboBoxEnd_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
        if (!string.IsNullOrEmpty(StringRangeParam?.ReportParameter.ListSqlStatement))
        {
            // The same empty-text, no-selection reset as the start handler, applied to
            // comboBoxEnd.
            if (string.IsNullOrEmpty(comboBoxEnd.Text) && comboBoxEnd.SelectedItem == null)
            {
                if (StringRangeParam.ReportParameter.IsComboEditable)
                    EndValue = string.Empty;

            }
        }
    }

    private void comboBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
        if (!string.IsNullOrEmpty(StringRangeParam?.ReportParameter.ListSqlStatement))
        {
            // Applies the same empty-text, no-selection test to whichever combo box raised the
            // event, rather than to a fixed one.
            if (string.IsNullOrEmpty(((ComboBox)sender).Text) && ((ComboBox)sender).SelectedItem == null)
            {
                if (StringRangeParam.ReportParameter.IsComboEditable)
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
    }
}
