/*
 * Lets the user build a list of integer ranges for one report parameter: each range is a start and
 * end value, either of which may be marked as having no value. StartValue and EndValue hold the
 * pending bounds. When the parameter has list SQL and an editable combo, their setters keep the
 * values and the combo text in step. addbtn_Click validates the pending pair and passes it to
 * ItemAdd, which labels it, checks its order and appends it to ParameterItemList. The combo items
 * are loaded lazily through IntegerRangeMultiParam.StartDropDown when a drop-down opens or a key
 * is typed while no items are loaded.
 */
using CogUiFramework.CogUiBase.WpfMessageBox;
using IntelliReports.Model;
using Galteza.Data.Common;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IntelliReports.Modules;

namespace IntelliReports.Controls.Parameters
{
    public partial class IntegerRangeMulti
    {
        #region Class Variables
        /// <summary>
        /// Registered with empty metadata, so every one of these properties defaults to null and
        /// has no change callback.
        /// </summary>
        public static readonly DependencyProperty StartValueProperty = DependencyProperty.Register(nameof(StartValue), typeof(int?), typeof(IntegerRangeMulti),
            new PropertyMetadata());
        public static readonly DependencyProperty EndValueProperty = DependencyProperty.Register(nameof(EndValue), typeof(int?), typeof(IntegerRangeMulti),
            new PropertyMetadata());
        public static readonly DependencyProperty ParameterComboItemsProperty = DependencyProperty.Register(nameof(ParameterComboItems), typeof(ObservableCollection<StringItem>),
            typeof(IntegerRangeMulti), new PropertyMetadata());
        public static readonly DependencyProperty ParameterComboItems2Property = DependencyProperty.Register(nameof(ParameterComboItems2), typeof(ObservableCollection<StringItem>),
            typeof(IntegerRangeMulti), new PropertyMetadata());
        public static readonly DependencyProperty ParameterItemListProperty = DependencyProperty.Register(nameof(ParameterItemList), typeof(ObservableCollection<RangeParameterItem>), 
            typeof(IntegerRangeMulti), new PropertyMetadata());
        public static readonly DependencyProperty SelectedParameterItemProperty = DependencyProperty.Register(nameof(SelectedParameterItem), typeof(RangeParameterItem), 
            typeof(IntegerRangeMulti), new PropertyMetadata());

        /// <summary>
        /// Supplies the report parameter definition, the ClearingParameter flag and StartDropDown.
        /// Most members reach it through ?. and treat null like a parameter without list SQL.
        /// </summary>
        public RvIntegerRangeMultiParam IntegerRangeMultiParam { get; set; }

        public int? StartValue
        {
            get => (int?)GetValue(StartValueProperty);
            // WPF bindings write through SetValue directly, so this logic runs only when code
            // assigns StartValue, as this class does. Plain and non-editable list parameters store
            // the value unchanged.
            set
            {
                if (string.IsNullOrEmpty(IntegerRangeMultiParam?.ReportParameter.ListSqlStatement))
                {
                    SetValue(StartValueProperty, value);
                }
                else
                {
                    // we have a listSql parameter
                    if (!IntegerRangeMultiParam.ReportParameter.IsComboEditable)
                    {
                        SetValue(StartValueProperty, value);
                    }
                    else
                    {
                        // its editable so the value could be a text string
                        if (!value.HasValue && !IntegerRangeMultiParam.ClearingParameter && !string.IsNullOrEmpty(comboBoxStart.Text) ||
                            value.HasValue && comboBoxStart.Text != string.Empty &&
                            comboBoxStart.SelectedItem != null &&
                            ((StringItem)comboBoxStart.SelectedItem)?.DisplayValue != comboBoxStart.Text)
                        {
                            // Typed text wins over the incoming value when the value is null but
                            // text is present, or when the text differs from the selected item's
                            // display. For example, text "42" with item "40" selected stores 42.
                            // Unparseable text such as "abc" makes TryParse return false and
                            // stores 0.
                            _ = int.TryParse(comboBoxStart.Text, out int s);
                            value = s;
                        }

                        SetValue(StartValueProperty, value);
                        // While the parameter is being cleared, the combo text is emptied and the
                        // resync below is skipped.
                        if (IntegerRangeMultiParam.ClearingParameter)
                        {
                            comboBoxStart.Text = string.Empty;
                            return;
                        }

                        // If the text is empty or differs from the selected item, it is rewritten
                        // from the stored value, or set to null when that value is null.
                        if (string.IsNullOrEmpty(comboBoxStart.Text) ||
                            (comboBoxStart.SelectedItem as StringItem)?.DisplayValue != comboBoxStart.Text)
                        {
                            comboBoxStart.Text = StartValue?.ToString();
                        }
                    }
                }
            }
        }

        public int? EndValue
        {
            get => (int?)GetValue(EndValueProperty);
            // Follows the same rules as StartValue, applied to comboBoxEnd. For example, typed
            // text "15" with item "12" selected stores 15.
            set
            {
                if (string.IsNullOrEmpty(IntegerRangeMultiParam?.ReportParameter.ListSqlStatement))
                {
                    SetValue(EndValueProperty, value);
                }
                else
                {
                    // we have a listSql parameter
                    if (!IntegerRangeMultiParam.ReportParameter.IsComboEditable)
                    {
                        SetValue(EndValueProperty, value);
                    }
                    else
                    {
                        if (!value.HasValue && !IntegerRangeMultiParam.ClearingParameter && !string.IsNullOrEmpty(comboBoxEnd.Text) ||
                            value.HasValue && comboBoxEnd.Text != string.Empty &&
                            comboBoxEnd.SelectedItem != null &&
                            ((StringItem)comboBoxEnd.SelectedItem)?.DisplayValue != comboBoxEnd.Text)
                        {
                            _ = int.TryParse(comboBoxEnd.Text, out int s);
                            value = s;
                        }

                        SetValue(EndValueProperty, value);
                        if (IntegerRangeMultiParam.ClearingParameter)
                        {
                            comboBoxEnd.Text = string.Empty;
                            return;
                        }

                        if (string.IsNullOrEmpty(comboBoxEnd.Text) ||
                            (comboBoxEnd.SelectedItem as StringItem)?.DisplayValue != comboBoxEnd.Text)
                        {
                            comboBoxEnd.Text = null;
                        }
                    }
                }
            }
        }

        public ObservableCollection<StringItem> ParameterComboItems { get => (ObservableCollection<StringItem>)GetValue(ParameterComboItemsProperty); set => SetValue(ParameterComboItemsProperty, value); }
        public ObservableCollection<StringItem> ParameterComboItems2 { get => (ObservableCollection<StringItem>)GetValue(ParameterComboItems2Property); set => SetValue(ParameterComboItems2Property, value); }
        public ObservableCollection<RangeParameterItem> ParameterItemList { get => (ObservableCollection<RangeParameterItem>)GetValue(ParameterItemListProperty); set => SetValue(ParameterItemListProperty, value); }
        public RangeParameterItem SelectedParameterItem { get => (RangeParameterItem)GetValue(SelectedParameterItemProperty); set => SetValue(SelectedParameterItemProperty, value); }
        #endregion Class Variables

        public IntegerRangeMulti()
        {
            // Each instance gets its own empty list before the XAML loads. ItemAdd and
            // delbtn_Click need this, because the registered default is null.
            SetValue(ParameterItemListProperty, new ObservableCollection<RangeParameterItem>());
            InitializeComponent();
        }

        #region ComboBox Support Routines
        /// <summary>
        /// Keys rejected by the base check are swallowed. Backspace on a non-editable combo clears
        /// the bound value of whichever combo raised the event, chosen by control name. Other
        /// accepted keys, apart from Tab, trigger the lazy item load if nothing is loaded yet.
        /// </summary>
        private void comboBox_KeyDownProcess(object sender, KeyEventArgs e)
        {
            if (ComboBox_KeyDownProcessBase(e.Key))
            {
                if (e.Key == Key.Back)
                {
                    // Also true when IntegerRangeMultiParam is null, because the ?. result is then
                    // null rather than true.
                    if (IntegerRangeMultiParam?.ReportParameter.IsComboEditable != true)
                    {
                        if (((ComboBox)sender).Name == "comboBoxStart")
                        {
                            StartValue = null;
                            return;
                        }

                        if (((ComboBox)sender).Name == "comboBoxEnd")
                        {
                            EndValue = null;
                            return;
                        }
                    }
                    else
                    {
                        // parameter is editable
                        if (e.Key != Key.Tab && ParameterComboItems == null) // the parameter is editable so the user can type in the value
                        {
                            // IsComboEditable being true above implies IntegerRangeMultiParam is
                            // not null here.
                            IntegerRangeMultiParam.StartDropDown(StaticData.SqlConnectionString);
                        }
                    }
                }
                else
                {
                    if (e.Key != Key.Tab && ParameterComboItems == null && IntegerRangeMultiParam != null)
                    {
                        IntegerRangeMultiParam.StartDropDown(StaticData.SqlConnectionString);
                    }
                }
            }
            else
            {
                e.Handled = true;
            }
        }

        private void comboBox_PreviewKeyDownProcess(object sender, KeyEventArgs e)
        {
            // Only keys that pass the preview check go on to the shared key-down logic.
            if (ComboBox_PreviewKeyDownProcessBase(e.Key))
            {
                comboBox_KeyDownProcess(sender, e);
            }
        }
        #endregion ComboBox Support Routines

        #region Button Click Routines
        private void addbtn_Click(object sender, RoutedEventArgs e)
        {
            // Both boxes checked leaves no bound at all, so both checks are reset and nothing is
            // added.
            if (NoStartValue && NoEndValue)
            {
                _ = WpfMessageBox.Show("Only one (No Value) box may be checked", "Validation problem", MessageBoxButton.OK, MessageBoxImage.Warning);
                NoStartValue = false;
                NoEndValue = false;
                return;
            }
            string startText = StartValue?.ToString();
            string endText = EndValue?.ToString();

            // The order check runs only when both bounds are expected. It compares the numeric
            // values. On failure only the end value is cleared.
            if (!NoStartValue && !NoEndValue)
            {
                // Lifted comparison on int? is false if either side is null. A missing bound
                // therefore skips this check and is caught by the required-value checks below.
                if (StartValue > EndValue)
                {
                    _ = WpfMessageBox.Show("The starting value cannot be greater than the ending value", "Validation Problem", MessageBoxButton.OK, MessageBoxImage.Warning);
                    EndValue = null;
                    return;
                }
            }

            if (string.IsNullOrEmpty(startText) && !NoStartValue)
            {
                _ = WpfMessageBox.Show("You must specify a starting value", "Validation Problem", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if (string.IsNullOrEmpty(endText) && !NoEndValue)
            {
                _ = WpfMessageBox.Show("You must specify an ending value", "Validation Problem", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            RangeParameterItem ri = new RangeParameterItem
            {
                EndText = endText,
                StartText = startText,
                NoStartCheck = NoStartValue,
                NoEndCheck = NoEndValue
            };
            // ItemAdd repeats the order check and can refuse the item after showing a message. The
            // inputs below are reset either way.
            ItemAdd(ri);

            if (!string.IsNullOrEmpty(IntegerRangeMultiParam?.ReportParameter.ListSqlStatement))
            {
                // The text must be emptied before the values are nulled. Otherwise the
                // editable-combo setter would see a null value with non-empty text and parse the
                // old text back in.
                comboBoxStart.Text = string.Empty;
                comboBoxEnd.Text = string.Empty;
            }

            NoEndValue = false;
            NoStartValue = false;
            EndValue = null;
            StartValue = null;
        }

        private void delbtn_Click(object sender, RoutedEventArgs e)
        {
            // The row whose Remove button was clicked goes first, taken from the button's
            // DataContext, which the row template sets to its RangeParameterItem.
            RangeParameterItem ri = (e.Source as Button)?.DataContext as RangeParameterItem;
            if (ri != null)
            {
                _ = ParameterItemList.Remove(ri);
                return;
            }

            // Otherwise the selected row is removed.
            if (SelectedParameterItem != null)
            {
                _ = ParameterItemList.Remove(SelectedParameterItem);
            }
        }
        #endregion Button Click Routines

        public void ItemAdd(RangeParameterItem rangeItem)
        {
            // A checked no-value flag replaces that side's text with a label, and the order check
            // is skipped. The item's StartText and EndText themselves are left unchanged; only
            // DisplayText carries the labels. On an order failure the item is not added and no
            // error reaches the caller.
            string startText = rangeItem.StartText;
            string endText = rangeItem.EndText;
            bool nosCheck = rangeItem.NoStartCheck;
            bool neCheck = rangeItem.NoEndCheck;

            if (nosCheck)
            {
                startText = "No Start";
            }

            if (neCheck)
            {
                endText = "No End";
            }

            if (!nosCheck && !neCheck)
            {
                // The non-short-circuit & runs both TryParse calls, so both out variables are
                // definitely assigned before the comparison reads them.
                bool bothInts = int.TryParse(startText, out int startNum) & int.TryParse(endText, out int endNum);
                // Numbers compare numerically when both sides parse, otherwise ordinally ignoring
                // case. For example, "9" and "10" pass as 9 < 10, while "b" and "a" fail because
                // "b" sorts after "a".
                if (bothInts ? startNum > endNum : (string.Compare(startText, endText, StringComparison.OrdinalIgnoreCase) > 0))
                {
                    _ = WpfMessageBox.Show("The starting value cannot be greater than the ending value", "Validation Problem", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
            }

            // For example, start 5 with No End checked gives "[  5  Thru  No End  ]".
            string displayText = $"[  {startText}  Thru  {endText}  ]";
            rangeItem.DisplayText = displayText;
            ParameterItemList.Add(rangeItem);
        }

        private void ReportParameterControlBase_Loaded(object sender, RoutedEventArgs e)
        {
            // The title is recoloured only for required parameters. Otherwise it keeps its XAML
            // colour.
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
            // beware SqlConnectionString is null if there is no connection
            // and sql server will default to the users default database
            // that may not be desireable
            if (IntegerRangeMultiParam == null)
            {
                return;
            }

            if (ParameterComboItems == null || ParameterComboItems.Count == 0)
            {
                // Items are fetched only on the first open, or while the list is still empty. A
                // non-empty list is never reloaded here.
                IntegerRangeMultiParam.StartDropDown(StaticData.SqlConnectionString);
            }
        }

        private void comboBox_LostFocus(object sender, RoutedEventArgs e)
        {
            MoveSelectionToHome(sender);
        }

        // i am using these events to trap that text entered into editable
        // combobox
        private void comboBoxStart_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // When the user empties an editable list combo without picking an item, the start
            // value is nulled. With the text already empty, the setter then stores null and sets
            // the text to null.
            if (!string.IsNullOrEmpty(IntegerRangeMultiParam?.ReportParameter.ListSqlStatement) &&
                string.IsNullOrEmpty(comboBoxStart.Text) &&
                comboBoxStart.SelectedItem == null &&
                IntegerRangeMultiParam.ReportParameter.IsComboEditable)
            {
                StartValue = null;
            }
        }

        private void comboBoxEnd_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(IntegerRangeMultiParam?.ReportParameter.ListSqlStatement) &&
                string.IsNullOrEmpty(comboBoxEnd.Text) &&
                comboBoxEnd.SelectedItem == null &&
                IntegerRangeMultiParam.ReportParameter.IsComboEditable)
            {
                EndValue = null;
            }
        }

        private void comboBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(IntegerRangeMultiParam?.ReportParameter.ListSqlStatement) && // its a list sql param
                string.IsNullOrEmpty(((ComboBox)sender).Text) && // the text is empty
                ((ComboBox)sender).SelectedItem == null && // we don't have a selection
                IntegerRangeMultiParam.ReportParameter.IsComboEditable)
                // the combo is editable
            {
                // Handles both combos in one handler by switching on the sender's name. Names
                // other than the two listed are ignored.
                string name = ((ComboBox)sender).Name;
                switch (name)
                {
                    case "comboBoxStart":
                        StartValue = null;
                        break;
                    case "comboBoxEnd":
                        EndValue = null;
                        break;
                }
            }
        }
    }
}
