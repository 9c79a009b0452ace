/*
 * One combo edits a single string report parameter. ParameterValue reconciles the stored
 * dependency-property value with the combo's typed text when the parameter has a list SQL
 * statement and an editable combo. Items load lazily through StringSingleParam.StartDropDown on a
 * keypress or when the drop-down opens, and leaving an empty, unselected combo clears the value.
 * While StringSingleParam is null, ParameterValue only stores and returns what it is given.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IntelliReports.Model;
using IntelliReports.Modules;
using Galteza.Data.Common;

namespace IntelliReports.Controls.Parameters;

public partial class StringSingle
{
    public static readonly DependencyProperty ParameterValueProperty = DependencyProperty.Register(
        nameof(ParameterValue), typeof(string), typeof(StringSingle),
        new PropertyMetadata(string.Empty)
    );

    public static readonly DependencyProperty ParameterComboItemsProperty = DependencyProperty.Register(
        nameof(ParameterComboItems), typeof(ObservableCollection<StringItem>), typeof(StringSingle),
        new PropertyMetadata(null)
    );

    /// <summary>
    /// Source of ListSqlStatement, IsComboEditable, the ClearingParameter flag and StartDropDown.
    /// </summary>
    public RvStringSingleParam StringSingleParam { get; set; }

    public string ParameterValue
    {
        get
        {
            if (string.IsNullOrEmpty(StringSingleParam?.ReportParameter.ListSqlStatement))
            {
                return (string) GetValue(ParameterValueProperty);
            }

            if (!StringSingleParam.ReportParameter.IsComboEditable)
            {
                return (string) GetValue(ParameterValueProperty);
            }

            // Typed text wins over the stored value when the stored value is empty, or when the
            // text is non-empty and is not the selected item's DisplayValue. For example, stored
            // "Red" with text "Re" returns "Re". Bindings to ParameterValueProperty skip this
            // getter.
            var res = (string) GetValue(ParameterValueProperty);
            if (string.IsNullOrEmpty(res) || comboBoxValue.Text != string.Empty &&
                ((StringItem) comboBoxValue.SelectedItem)?.DisplayValue != comboBoxValue.Text)
            {
                res = comboBoxValue.Text;
            }

            return res;
        }
        set
        {
            if (string.IsNullOrEmpty(StringSingleParam?.ReportParameter.ListSqlStatement))
            {
                SetValue(ParameterValueProperty, value);
                return;
            }

            if (!StringSingleParam.ReportParameter.IsComboEditable)
            {
                SetValue(ParameterValueProperty, value);
                return;
            }

            // Outside clearing, an empty value is replaced by the combo text. A value set while
            // typed text differs from a present selection is replaced too, so typing is not lost
            // when code writes the property.
            if (string.IsNullOrEmpty(value) && !StringSingleParam.ClearingParameter || !string.IsNullOrEmpty(value)
                                                                                     && comboBoxValue.Text !=
                                                                                     string.Empty
                                                                                     && comboBoxValue.SelectedItem !=
                                                                                     null
                                                                                     && ((StringItem) comboBoxValue
                                                                                             .SelectedItem)
                                                                                     ?.DisplayValue !=
                                                                                     comboBoxValue.Text)
            {
                value = comboBoxValue.Text;
            }

            SetValue(ParameterValueProperty, value);
            // Clearing empties the box; otherwise the box is refreshed from the getter unless its
            // text already matches the selection.
            if (StringSingleParam.ClearingParameter)
            {
                comboBoxValue.Text = string.Empty;
            }
            else if (string.IsNullOrEmpty(comboBoxValue.Text)
                     || (comboBoxValue.SelectedItem as StringItem)?.DisplayValue != comboBoxValue.Text)
            {
                comboBoxValue.Text = ParameterValue;
            }
        }
    }

    public ObservableCollection<StringItem> ParameterComboItems
    {
        get => (ObservableCollection<StringItem>) GetValue(ParameterComboItemsProperty);
        set => SetValue(ParameterComboItemsProperty, value);
    }

    public StringSingle()
    {
        InitializeComponent();
    }

    private void comboBox_KeyDownProcess(object sender, KeyEventArgs e)
    {
        if (ComboBox_KeyDownProcessBase(e.Key))
        {
            if (e.Key == Key.Back)
            {
                // Backspace on a non-editable combo, or with no parameter set, clears the whole
                // value.
                if (StringSingleParam?.ReportParameter.IsComboEditable != true)
                {
                    ParameterValue = string.Empty;
                    return;
                }

                // For editable combos, Backspace only starts the item load while no items exist;
                // StringSingleParam is non-null here because IsComboEditable was true.
                if (e.Key != Key.Tab && ParameterComboItems == null)
                {
                    StringSingleParam.StartDropDown(StaticData.SqlConnectionString);
                }
            }
            else if (e.Key != Key.Tab && ParameterComboItems == null && StringSingleParam != null)
            {
                // Any other key except Tab starts the load until ParameterComboItems is set.
                StringSingleParam.StartDropDown(StaticData.SqlConnectionString);
            }
        }
        else
        {
            // Keys the base check rejects are marked handled.
            e.Handled = true;
        }
    }

    private void comboBox_PreviewKeyDownProcess(object sender, KeyEventArgs e)
    {
        // Keys that pass the preview check get the full KeyDown handling at preview time.
        if (ComboBox_PreviewKeyDownProcessBase(e.Key))
        {
            comboBox_KeyDownProcess(sender, e);
        }
    }
    private void ReportParameterControlBase_Loaded(object sender, RoutedEventArgs e)
    {
        // Only required parameters get the RequiredTitleColor caption.
        if (!IsRequired)
        {
            return;
        }
        titlecaption.Foreground = RequiredTitleColor;
    }

    private void comboBoxValue_DropDownClosed(object sender, EventArgs e)
    {
        MoveSelectionToHome(sender);
    }

    private void comboBoxValue_OnDropDownOpened(object sender, EventArgs e)
    {
        // Loads items when the list is null or empty.
        if (StringSingleParam != null && ParameterComboItems is not {Count: > 0})
        {
            StringSingleParam.StartDropDown(StaticData.SqlConnectionString);
        }
    }

    private void comboBoxValue_LostFocus(object sender, RoutedEventArgs e)
    {
        MoveSelectionToHome(sender);
    }

    private void comboBoxValue_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
        // An editable, list-backed combo left with no text and no selection clears ParameterValue,
        // because the setter falls back to the empty combo text.
        if (!string.IsNullOrEmpty(StringSingleParam?.ReportParameter.ListSqlStatement)
            && string.IsNullOrEmpty(comboBoxValue.Text) && comboBoxValue.SelectedItem == null &&
            StringSingleParam.ReportParameter.IsComboEditable)
        {
            ParameterValue = string.Empty;
        }
    }
}
