/*
 * Collects several integer values for one report parameter. A single value is edited in a combo
 * the same way as in the single-value control, and the add button appends it to ParameterItemList
 * as a bracketed display row. When the list is editable, the ParameterValue getter and setter
 * reconcile the stored value with the combo text. The key and drop-down handlers ask
 * IntegerSingleMultiParam to load combo items when none are present. Rows are removed through
 * their own '-' button or as the selected row.
 */
using IntelliReports.Model;
using Galteza.Data.Common;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IntelliReports.Controls.Parameters;

/// <summary>
/// Interaction logic for IntegerSingleMulti.xaml
/// </summary>
public partial class IntegerSingleMulti : ReportParameterControlBase
{
    /// <summary>
    /// Source of the list SQL statement, the editable and clearing flags, and item loading; while
    /// it is null, the value behaves as free entry.
    /// </summary>
    public IntelliReports.Modules.RvIntegerSingleMultiParam IntegerSingleMultiParam { get; set; }

    #region "parameter value"
    /// <summary>
    /// Parameter Value Depedency property
    /// </summary>
    public static readonly DependencyProperty ParameterValueProperty =
        DependencyProperty.Register("ParameterValue",
                                    typeof(int?),
                                    typeof(IntegerSingleMulti),
                                    new PropertyMetadata(null));

    public int? ParameterValue
    {
        // Example with an editable list: stored 3, selected item shows "3", text edited to "30".
        // The display value differs from the text, so 30 is returned while 3 stays stored. With no
        // selected item, the null-conditional gives null, which also counts as a mismatch.
        get
        {
            // not a limited value
            if (string.IsNullOrEmpty(IntegerSingleMultiParam?.ReportParameter.ListSqlStatement))
                return (int?)GetValue(ParameterValueProperty);

            if (!IntegerSingleMultiParam.ReportParameter.IsComboEditable)
                return (int?)GetValue(ParameterValueProperty);

            var valueProperty = (int?)GetValue(ParameterValueProperty);

            // is a limited value
            bool newItem = Int32.TryParse(ComboBoxValue.Text, out int newValue);
            // Nothing stored but text present: the parsed text is used, and text that does not
            // parse leaves no value.
            if (!valueProperty.HasValue && ComboBoxValue.Text != string.Empty && newItem)
                valueProperty = newValue;

            if (valueProperty.HasValue)
            {
                if (ComboBoxValue.Text != string.Empty)
                {
                    if (((StringItem)ComboBoxValue.SelectedItem)?.DisplayValue != ComboBoxValue.Text)
                        valueProperty = newValue;
                }
            }

            return valueProperty;
        }
        set
        {
            // not a limited value
            if (string.IsNullOrEmpty(IntegerSingleMultiParam?.ReportParameter.ListSqlStatement))
                SetValue(ParameterValueProperty, value);

            // limited value
            else if (IntegerSingleMultiParam.ReportParameter.IsComboEditable)
            {
                // value for new item to the combo
                int valueNew = -1;
                // A null arriving outside clearing, or a value contradicting edited text, is
                // replaced by the text. Empty text gives null; otherwise the parsed number is
                // used, which TryParse sets to 0 when the text does not parse, as with "-".
                if (!value.HasValue && !IntegerSingleMultiParam.ClearingParameter ||
                    (value.HasValue && ComboBoxValue.Text != string.Empty &&
                    ComboBoxValue.SelectedItem != null && ((StringItem)ComboBoxValue.SelectedItem)?.DisplayValue != ComboBoxValue.Text))
                {
                    if (ComboBoxValue.Text == string.Empty)
                        value = null;
                    else
                    {
                        // new value for the combo so add it
                        Int32.TryParse(ComboBoxValue.Text, out valueNew);
                        value = valueNew;
                    }
                }
                SetValue(ParameterValueProperty, value);

                // During clearing the text is blanked; otherwise text that is empty or differs
                // from the selected item is rewritten from ParameterValue, read back through the
                // getter.
                if (IntegerSingleMultiParam.ClearingParameter)
                {
                    ComboBoxValue.Text = string.Empty;
                }
                else if (string.IsNullOrEmpty(ComboBoxValue.Text) ||
                         (ComboBoxValue.SelectedItem as StringItem)?.DisplayValue != ComboBoxValue.Text)
                {
                    ComboBoxValue.Text = ParameterValue == null ? string.Empty : ParameterValue.ToString();
                }
            }
            else
            {
                // A non-editable list stores the value unchanged and leaves the combo text alone.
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
                                    typeof(IntegerSingleMulti),
                                    new PropertyMetadata(null));

    public ObservableCollection<StringItem>? ParameterComboItems
    {
        get { return (ObservableCollection<StringItem>)GetValue(ParameterComboItemsProperty); }
        set { SetValue(ParameterComboItemsProperty, value); }
    }
    #endregion

    #region "ParameterItemList"
    /// <summary>
    /// Identifies the <see cref="ParameterItemList"/> dependency property
    /// </summary>
    public static readonly DependencyProperty ParameterItemListProperty =
        DependencyProperty.Register("ParameterItemList",
                                    typeof(ObservableCollection<RangeParameterItem>),
                                    typeof(IntegerSingleMulti),
                                    new PropertyMetadata(null));

    /// <summary>
    /// Rows added so far, one per added value; the registered default is null, so the constructor
    /// gives each instance its own collection.
    /// </summary>
    public ObservableCollection<RangeParameterItem> ParameterItemList
    {
        get { return (ObservableCollection<RangeParameterItem>)GetValue(ParameterItemListProperty); }
        set { SetValue(ParameterItemListProperty, value); }
    }

    #endregion

    #region "SelectedParameterItem"
    /// <summary>
    /// Identifies the <see cref="SelectedParameterItem"/> dependency property
    /// </summary>
    public static readonly DependencyProperty SelectedParameterItemProperty =
        DependencyProperty.Register("SelectedParameterItem",
                                    typeof(RangeParameterItem),
                                    typeof(IntegerSingleMulti),
                                    new PropertyMetadata(null));



    /// <summary>
    /// Row selected in the list, used by the delete handler when the click did not come from a
    /// row's own button.
    /// </summary>
    public RangeParameterItem SelectedParameterItem
    {
        get { return (RangeParameterItem)GetValue(SelectedParameterItemProperty); }
        set { SetValue(SelectedParameterItemProperty, value); }
    }
    #endregion

    /// <summary>
    /// initialize the control 
    /// </summary>
    public IntegerSingleMulti()
    {
        // init the item collection
        SetValue(ParameterItemListProperty, new ObservableCollection<RangeParameterItem>());

        // The collection is assigned before the markup is loaded, so bindings created there find a
        // list rather than null.
        InitializeComponent();
    }

    /// <summary>
    /// A key rejected by the base-class filter is marked handled. Backspace on a free-entry or
    /// unassigned parameter clears the value through the setter, and other non-Tab keys start
    /// loading combo items while ParameterComboItems is still null.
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
                if (IntegerSingleMultiParam?.ReportParameter.IsComboEditable != true)
                {
                    ParameterValue = null;
                    return;
                }

                // Reaching this point requires IsComboEditable to be true, which also means
                // IntegerSingleMultiParam is not null, so it is used below without a check.
                if (e.Key != Key.Tab)
                {
                    if (ParameterComboItems == null)
                    {
                        IntegerSingleMultiParam.StartDropDown(StaticData.SqlConnectionString);
                        return;
                    }
                }
            }
            else if (e.Key != Key.Tab && ParameterComboItems == null && IntegerSingleMultiParam != null)
            {
                IntegerSingleMultiParam.StartDropDown(StaticData.SqlConnectionString);
                return;
            }
        }
    }

    private void comboBox_PreviewKeyDownForNumbersProcess(object sender, KeyEventArgs e)
    {
        // not backspace
        if (ComboBox_PreviewKeyDownForNumbersProcessBase(e.Key))
        {
            comboBox_KeyDownForNumbersProcess(sender, e);
        }
    }

    /// <summary>
    /// Refuses to add without a value. ParameterValue is read through its getter, so a number typed
    /// into an editable list is what gets added. For list-backed parameters the combo text is
    /// blanked afterwards.
    /// </summary>
    private void addbtn_Click(object sender, RoutedEventArgs e)
    {
        if (ParameterValue == null)
        {
            CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show("You must specify a value",
                                                                                "Validation Problem",
                                                                                MessageBoxButton.OK,
                                                                                MessageBoxImage.Warning);
            return;
        }

        RangeParameterItem rangeItem = new();
        // Example: ParameterValue 42 gives StartText "42" and, through ItemAdd, DisplayText "[  42
        // ]".
        rangeItem.StartText = (ParameterValue == null) ? null : ParameterValue.ToString();
        // ItemAdd does no duplicate check, so adding the same number twice gives two rows.
        ItemAdd(rangeItem);

        //reset selected Value To Null or String.Empty
        if (!string.IsNullOrEmpty(IntegerSingleMultiParam?.ReportParameter.ListSqlStatement))
            ComboBoxValue.Text = string.Empty;

    }

    private void delbtn_Click(object sender, RoutedEventArgs e)
    {
        // The row whose '-' button was clicked goes first: the button's DataContext is the row's
        // RangeParameterItem from the item template. Otherwise the selected row is removed.
        if ((e.Source as Button)?.DataContext is RangeParameterItem rangeParameter)
        {
            ParameterItemList.Remove(rangeParameter);
        }
        else if (SelectedParameterItem != null)
        {
            ParameterItemList.Remove(SelectedParameterItem);
        }
    }

    /// <summary>
    /// add a <see cref="RangeParameterItem"/> to the list
    /// </summary>
    /// <param name="rangeItem"></param>
    public void ItemAdd(RangeParameterItem rangeItem)
    {
        // build edit text
        rangeItem.DisplayText = "[  " + rangeItem.StartText + "  ]";

        // add to the collection
        ParameterItemList.Add(rangeItem);
    }

    /// <summary>
    /// Required parameters show their title in the base class's required colour.
    /// </summary>
    private void userControl_Loaded(object sender, RoutedEventArgs e)
    {
        if (!IsRequired)
            return;

        TitleCaption.Foreground = RequiredTitleColor;
    }

    private void comboBoxValue_DropDownClosed(object sender, System.EventArgs e)
    {
        ReportParameterControlBase.MoveSelectionToHome(sender);
    }
    /// <summary>
    /// Items load when missing or empty, so an empty result is requested again on each opening;
    /// nothing happens while IntegerSingleMultiParam is unassigned.
    /// </summary>
    private void comboBoxValue_OnDropDownOpened(object sender, EventArgs e)
    {
        if (IntegerSingleMultiParam == null) return;

        if (ParameterComboItems == null || ParameterComboItems.Count == 0)
            IntegerSingleMultiParam.StartDropDown(StaticData.SqlConnectionString);

    }
    private void comboBoxValue_LostFocus(object sender, RoutedEventArgs e)
    {
        ReportParameterControlBase.MoveSelectionToHome(sender);
    }

    /// <summary>
    /// For an editable list whose text was deleted with no item selected, the value is cleared; the
    /// setter then stores null and leaves the text empty. Free-entry parameters are left unchanged.
    /// </summary>
    private void comboBoxValue_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
        if (string.IsNullOrEmpty(IntegerSingleMultiParam?.ReportParameter.ListSqlStatement))
            return;

        // value deleted the text so clear
        if (string.IsNullOrEmpty(ComboBoxValue.Text) &&
            IntegerSingleMultiParam.ReportParameter.IsComboEditable
            && ComboBoxValue.SelectedItem == null)
        {
            ParameterValue = null;
        }
    }
}
