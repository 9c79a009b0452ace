/*
 * Edits one integer report parameter, either typed freely or picked from a combo whose items are
 * loaded on demand when the parameter has a list SQL statement. The value lives in the
 * ParameterValue dependency property. For editable combo lists, the getter and setter reconcile
 * that value with the combo's text, so a typed number that is not in the list still becomes the
 * value. Key, text-input and paste handlers limit entry to numeric characters, and the drop-down
 * and key handlers ask IntegerSingleParam to load items when none are present. While
 * IntegerSingleParam is null the control behaves as free entry.
 */
using IntelliReports.Model;
using Galteza.Data.Common;
using System;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace IntelliReports.Controls.Parameters;

/// <summary>
/// Interaction logic for IntegerSingle.xaml
/// </summary>
public partial class IntegerSingle : ReportParameterControlBase
{
    /// <summary>
    /// Supplies the list SQL statement, the editable and clearing flags, and item loading; every
    /// list path sits behind the ListSqlStatement check, which treats a null reference as having no
    /// list.
    /// </summary>
    public IntelliReports.Modules.RvIntegerSingleParam IntegerSingleParam { get; set; }

    #region "parameter value"
    /// <summary>
    /// Parameter Value Depedency property
    /// </summary>
    public static readonly DependencyProperty ParameterValueProperty =
        DependencyProperty.Register("ParameterValue",
                                    typeof(int?),
                                    typeof(IntegerSingle),
                                    new PropertyMetadata(null));

    public int? ParameterValue
    {
        // With an editable list, the combo text overrides the stored value once it stops matching
        // the selected item. Example: stored 5, selected item shows "5", text edited to "12": the
        // display value differs from the text, so 12 is returned while 5 stays stored.
        get
        {
            // not a limited value
            if (string.IsNullOrEmpty(IntegerSingleParam?.ReportParameter.ListSqlStatement))
                return (int?)GetValue(ParameterValueProperty);

            if (!IntegerSingleParam.ReportParameter.IsComboEditable)
                return (int?)GetValue(ParameterValueProperty);

            var valueProperty = (int?)GetValue(ParameterValueProperty);

            // is a limited value
            bool newItem = Int32.TryParse(comboBoxValue.Text, out int newValue);
            // When nothing is stored but text is present, the parsed text is used. Text that does
            // not parse as Int32, such as "-" or "1.5", leaves no value.
            if (!valueProperty.HasValue && comboBoxValue.Text != string.Empty && newItem)
                valueProperty = newValue;

            if (valueProperty.HasValue)
            {
                if (comboBoxValue.Text != string.Empty)
                {
                    // No selected item also counts as a mismatch, because the null-conditional
                    // gives null, which differs from any non-empty text.
                    if (((StringItem)comboBoxValue.SelectedItem)?.DisplayValue != comboBoxValue.Text)
                        valueProperty = newValue;
                }
            }

            return valueProperty;
        }
        set
        {
            // not a limited value
            if (string.IsNullOrEmpty(IntegerSingleParam?.ReportParameter.ListSqlStatement))
                SetValue(ParameterValueProperty, value);

            // limited value
            else if (IntegerSingleParam.ReportParameter.IsComboEditable)
            {
                // value for new item to the combo
                int valueNew = -1;
                // An incoming null (outside clearing), or a value that disagrees with edited text,
                // is replaced by the text: empty text gives null, otherwise the parsed number.
                // Example: 5 arrives while the text reads "12" and the selected item shows "5", so
                // 12 is stored.
                if (!value.HasValue && !IntegerSingleParam.ClearingParameter
                    || (value.HasValue
                        && comboBoxValue.Text != string.Empty
                        && comboBoxValue.SelectedItem != null
                        && ((StringItem)comboBoxValue.SelectedItem)?.DisplayValue != comboBoxValue.Text))
                {
                    if (comboBoxValue.Text == string.Empty)
                        value = null;
                    else
                    {
                        // new value for the combo so add it
                        Int32.TryParse(comboBoxValue.Text, out valueNew);
                        value = valueNew;
                    }
                }
                SetValue(ParameterValueProperty, value);

                // During clearing the text is blanked; otherwise empty or mismatching text is
                // rewritten from ParameterValue, which is read back through the getter rather than
                // taken from value.
                if (IntegerSingleParam.ClearingParameter)
                {
                    comboBoxValue.Text = string.Empty;
                }
                else if (string.IsNullOrEmpty(comboBoxValue.Text)
                        || (comboBoxValue.SelectedItem as StringItem)?.DisplayValue != comboBoxValue.Text)
                {
                    comboBoxValue.Text = (ParameterValue == null) ? string.Empty : ParameterValue.ToString();
                }

            }
            else
            {
                // A non-editable list stores the value as given and does not touch the combo text.
                SetValue(ParameterValueProperty, value);
            }

        }
    }
    #endregion

    #region ParameterComboItemsProperty
    /// <summary>
    /// ParameterComboItemsProperty Depedency property
    /// </summary>
    public static readonly DependencyProperty ParameterComboItemsProperty =
        DependencyProperty.Register("ParameterComboItems",
                                    typeof(ObservableCollection<StringItem>),
                                    typeof(IntegerSingle),
                                    new PropertyMetadata(null));

    public ObservableCollection<StringItem>? ParameterComboItems
    {
        get { return (ObservableCollection<StringItem>)GetValue(ParameterComboItemsProperty); }
        set { SetValue(ParameterComboItemsProperty, value); }
    }
    #endregion



    public IntegerSingle()
    {
        InitializeComponent();
    }

    /// <summary>
    /// A key rejected by the base-class filter is marked handled so it never reaches the combo.
    /// Backspace on a free-entry parameter clears the value through the setter; otherwise a non-Tab
    /// key starts loading items while ParameterComboItems is still null.
    /// </summary>
    private void comboBox_KeyDownForNumbersProcess(object sender, KeyEventArgs e)
    {
        // not backspace
        if (!ComboBox_KeyDownForNumbersProcessBase(e.Key))
        {
            // Prevents keystrokes
            e.Handled = true;
        }
        else
        {
            // backspace
            if (e.Key == Key.Back)
            {
                // free entry so clear
                if (IntegerSingleParam?.ReportParameter.IsComboEditable != true)
                {
                    ParameterValue = null;
                    return;
                }
                if (e.Key != Key.Tab)
                {
                    if (ParameterComboItems == null && IntegerSingleParam != null)
                    {
                        IntegerSingleParam.StartDropDown(StaticData.SqlConnectionString);
                        return;
                    }
                }
            }
            else if (e.Key != Key.Tab && ParameterComboItems == null && IntegerSingleParam != null)
            {
                IntegerSingleParam.StartDropDown(StaticData.SqlConnectionString);
                return;
            }
        }
    }

    /// <summary>
    /// When the base preview check accepts the key, the same key handling runs at the preview
    /// stage.
    /// </summary>
    private void comboBox_PreviewKeyDownForNumbersProcess(object sender, KeyEventArgs e)
    {
        // not backspace
        if (ComboBox_PreviewKeyDownForNumbersProcessBase(e.Key))
        {
            comboBox_KeyDownForNumbersProcess(sender, e);
        }
    }

    /// <summary>
    /// Only required parameters get the highlighted title colour from the base class.
    /// </summary>
    private void ReportParameterControlBase_Loaded(object sender, RoutedEventArgs e)
    {
        if (!IsRequired)
            return;

        titlecaption.Foreground = RequiredTitleColor;
    }

    private void comboBoxValue_DropDownClosed(object sender, System.EventArgs e)
    {
        ReportParameterControlBase.MoveSelectionToHome(sender);
    }
    /// <summary>
    /// Items load when the collection is missing or empty, so an empty result is requested again on
    /// each opening.
    /// </summary>
    private void comboBoxValue_OnDropDownOpened(object sender, EventArgs e)
    {
        if (IntegerSingleParam == null)
            return;

        if (ParameterComboItems == null || ParameterComboItems.Count == 0)
            IntegerSingleParam.StartDropDown(StaticData.SqlConnectionString);

    }
    private void comboBoxValue_LostFocus(object sender, RoutedEventArgs e)
    {
        ReportParameterControlBase.MoveSelectionToHome(sender);

    }
    private void comboBoxValue_PreviewTextInput(object sender, TextCompositionEventArgs e)
    {
        // The pattern admits digits, '.' and '-', so input like "1.5" or "--" gets through. The
        // setter parses such text with TryParse, which yields 0; with nothing stored, the getter
        // leaves no value.
        e.Handled = !IsTextAllowed(e.Text);
    }
    /// <summary>
    /// Pasted text is held to the same filter as typed text, and a paste that carries no string
    /// data is cancelled.
    /// </summary>
    private void comboBoxValue_TextBoxPasting(object sender, DataObjectPastingEventArgs e)
    {
        if (e.DataObject.GetDataPresent(typeof(String)))
        {
            String text = (String)e.DataObject.GetData(typeof(String));
            if (!IsTextAllowed(text))
            {
                e.CancelCommand();
            }
        }
        else
        {
            e.CancelCommand();
        }
    }

    /// <summary>
    /// Deleting the text of an editable list without choosing an item sets the value to null;
    /// through the setter this stores null and leaves the text empty.
    /// </summary>
    private void comboBoxValue_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
        if (string.IsNullOrEmpty(IntegerSingleParam?.ReportParameter.ListSqlStatement))
            return;

        // value deleted the text so clear
        if (string.IsNullOrEmpty(comboBoxValue.Text)
            && IntegerSingleParam.ReportParameter.IsComboEditable
            && comboBoxValue.SelectedItem == null)
        {
            ParameterValue = null;
        }
    }

    /// <summary>
    /// Returns true when the text holds no character other than digits, '.' and '-'. For example,
    /// "12a" fails, and an empty string passes because nothing matches.
    /// </summary>
    private static bool IsTextAllowed(string text)
    {
        Regex regex = DisallowedTextRegex();
        return !regex.IsMatch(text);
    }

    [GeneratedRegex("[^0-9.-]+")]
    private static partial Regex DisallowedTextRegex();
}
