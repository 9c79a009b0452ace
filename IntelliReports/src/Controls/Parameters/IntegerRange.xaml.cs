using IntelliReports.Model;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Galteza.Data.Common;
using IntelliReports.Modules;

namespace IntelliReports.Controls.Parameters
{
    /// <summary>
    /// Interaction logic for IntegerRange.xaml
    /// </summary>
    public partial class IntegerRange
    {
        public RvIntegerRangeParam IntegerRangeParam { get; set; }

        /// <summary>
        /// The start value property
        /// </summary>
        public static readonly DependencyProperty StartValueProperty =
            DependencyProperty.Register("StartValue", typeof(int?), typeof(IntegerRange), new PropertyMetadata(null));


        /// <summary>
        /// Gets or sets the start value.
        /// </summary>
        /// <value>
        /// The combined result value.
        /// </value>
        public int? StartValue
        {
            // When there is no list SQL, or the combo box is not editable, the stored value is
            // returned directly. Otherwise the combo text wins whenever it differs from the
            // selected item's DisplayValue, so typed numbers override the selection. For example,
            // with item "5" selected and "12" typed, the getter returns 12.
            get
            {
                if (string.IsNullOrEmpty(IntegerRangeParam?.ReportParameter.ListSqlStatement))
                {
                    return (int?)GetValue(StartValueProperty);
                }

                if (!IntegerRangeParam.ReportParameter.IsComboEditable)
                {
                    return (int?)GetValue(StartValueProperty);
                }

                var retVal = (int?)GetValue(StartValueProperty);

                // Text that does not parse leaves intResult at 0, and 0 is returned when the text
                // is not empty.
                int.TryParse(comboBoxStart.Text, out int intResult);
                // The && binds tighter than ||, so the combo text is used either when there is no
                // stored value, or when the text is non-empty and does not match the selected
                // item.
                if (!retVal.HasValue || comboBoxStart.Text != string.Empty && (comboBoxStart.SelectedItem as StringItem)?.DisplayValue != comboBoxStart.Text)
                {
                    retVal = comboBoxStart.Text == string.Empty ? null : intResult;
                }

                return retVal;
            }
            set
            {
                if (string.IsNullOrEmpty(IntegerRangeParam?.ReportParameter.ListSqlStatement))
                {
                    SetValue(StartValueProperty, value);
                }
                else if (!IntegerRangeParam.ReportParameter.IsComboEditable)
                {
                    SetValue(StartValueProperty, value);
                }
                else
                {
                    // The value passed in is replaced by what the combo box shows, either when
                    // null arrives outside a clear, or when a value arrives while the text differs
                    // from a selected item.
                    int intResult = -2;
                    if ((!value.HasValue && !IntegerRangeParam.ClearingParameter) || ((value.HasValue && (comboBoxStart.Text != string.Empty && comboBoxStart.SelectedItem != null && (comboBoxStart.SelectedItem as StringItem)?.DisplayValue != comboBoxStart.Text))))
                    {
                        if (comboBoxStart.Text == string.Empty)
                        {
                            value = null;
                        }
                        else
                        {
                            int.TryParse(comboBoxStart.Text, out intResult);
                        }

                        value = comboBoxStart.Text == string.Empty ? null : intResult;
                    }

                    SetValue(StartValueProperty, value);

                    // During a clear, the combo box text is emptied. Otherwise the text is reset
                    // to the new value when it is empty or does not match the selected item.
                    if (IntegerRangeParam.ClearingParameter)
                    {
                        comboBoxStart.Text = string.Empty;
                    }
                    else if (string.IsNullOrEmpty(comboBoxStart.Text) || (comboBoxStart.SelectedItem as StringItem)?.DisplayValue != comboBoxStart.Text)
                    {
                        // This reads StartValue back through the getter, which can prefer the
                        // current combo text over the value that was just stored.
                        comboBoxStart.Text = StartValue?.ToString();
                    }
                }
            }
        }


        /// <summary>
        /// The end value dependency property
        /// </summary>
        public static readonly DependencyProperty EndValueProperty =
            DependencyProperty.Register("EndValue", typeof(int?), typeof(IntegerRange), new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets the end value
        /// </summary>
        /// <value>
        /// The combined result value
        /// </value>
        public int? EndValue
        {
            // Mirrors the StartValue getter, using comboBoxEnd.
            get
            {
                if (string.IsNullOrEmpty(IntegerRangeParam?.ReportParameter.ListSqlStatement))
                {
                    return (int?)GetValue(EndValueProperty);
                }

                if (!IntegerRangeParam.ReportParameter.IsComboEditable)
                {
                    return (int?)GetValue(EndValueProperty);
                }

                var retVal = (int?)GetValue(EndValueProperty);

                int.TryParse(comboBoxEnd.Text, out var intResult);
                if (!retVal.HasValue || comboBoxEnd.Text != string.Empty && (comboBoxEnd.SelectedItem as StringItem)?.DisplayValue != comboBoxEnd.Text)
                {
                    retVal = comboBoxEnd.Text == string.Empty ? null : intResult;
                }

                return retVal;
            }
            // Mirrors the StartValue setter, using comboBoxEnd and the same ClearingParameter
            // rules.
            set
            {
                if (string.IsNullOrEmpty(IntegerRangeParam?.ReportParameter.ListSqlStatement))
                {
                    SetValue(EndValueProperty, value);
                }
                else if (!IntegerRangeParam.ReportParameter.IsComboEditable)
                {
                    SetValue(EndValueProperty, value);
                }
                else
                {
                    int intResult = -2;
                    if ((!value.HasValue && !IntegerRangeParam.ClearingParameter) || ((value.HasValue && (comboBoxEnd.Text != string.Empty && comboBoxEnd.SelectedItem != null && (comboBoxEnd.SelectedItem as StringItem)?.DisplayValue != comboBoxEnd.Text))))
                    {
                        if (comboBoxEnd.Text == string.Empty)
                        {
                            value = null;
                        }
                        else
                        {
                            int.TryParse(comboBoxEnd.Text, out intResult);
                        }

                        value = comboBoxEnd.Text == string.Empty ? null : intResult;
                    }

                    SetValue(EndValueProperty, value);

                    if (IntegerRangeParam.ClearingParameter)
                    {
                        comboBoxEnd.Text = string.Empty;
                    }
                    else if (string.IsNullOrEmpty(comboBoxEnd.Text) || (comboBoxEnd.SelectedItem as StringItem)?.DisplayValue != comboBoxEnd.Text)
                    {
                        comboBoxEnd.Text = EndValue?.ToString();
                    }
                }
            }
        }


        /// <summary>
        /// Gets or sets the range dependency property
        /// </summary>
        public static readonly DependencyProperty RangeProperty =
            DependencyProperty.Register("Range", typeof(RangeParameterItem), typeof(IntegerRange), new PropertyMetadata(null));


        /// <summary>
        /// Gets or sets the range
        /// </summary>
        /// <value>
        /// The range.
        /// </value>
        public RangeParameterItem Range
        {
            get { return (RangeParameterItem)GetValue(RangeProperty); }
            set { SetValue(RangeProperty, value); }
        }


        /// <summary>
        /// The parameter combo
        /// </summary>
        public static readonly DependencyProperty ParameterComboItemsProperty =
            DependencyProperty.Register("ParameterComboItems", typeof(ObservableCollection<StringItem>), typeof(IntegerRange), new PropertyMetadata(null));

        /// <summary>
        /// Get or Sets the data items prod
        /// </summary>
        public ObservableCollection<StringItem> ParameterComboItems
        {
            get { return (ObservableCollection<StringItem>)GetValue(ParameterComboItemsProperty); }
            set { SetValue(ParameterComboItemsProperty, value); }
        }


        /// <summary>
        /// The parameter combo2
        /// </summary>
        public static readonly DependencyProperty ParameterComboItems2Property =
            DependencyProperty.Register("ParameterComboItems2", typeof(ObservableCollection<StringItem>), typeof(IntegerRange), new PropertyMetadata(null));

        /// <summary>
        /// Get or Sets the data items prod
        /// </summary>
        public ObservableCollection<StringItem> ParameterComboItems2
        {
            get { return (ObservableCollection<StringItem>)GetValue(ParameterComboItems2Property); }
            set { SetValue(ParameterComboItems2Property, value); }
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="IntegerRange"/> class.
        /// </summary>
        public IntegerRange()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Processes a key down event for suitable characters to be used in a combobox.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="KeyEventArgs"/> instance containing the event data.</param>
        private void comboBox_KeyDownProcess(object sender, KeyEventArgs e)
        {
            // Keys the filter rejects are marked as handled, so the combo box never receives them.
            if (ComboBox_KeyDownProcessBase(e.Key))
            {
                // When backspace is pressed on a non-edittable combo the value is cleared
                if (e.Key == Key.Back)
                {
                    // On a combo box that is not editable, Backspace clears that side's value,
                    // matched by control name, and does not go on to load the list.
                    if (IntegerRangeParam?.ReportParameter.IsComboEditable != true)
                    {
                        switch (((ComboBox) sender).Name)
                        {
                            case "comboBoxStart":
                                StartValue = null;
                                break;
                            case "comboBoxEnd":
                                EndValue = null;
                                break;
                        }
                        return;
                    }

                    // An editable combo box loads its list on Backspace only while
                    // ParameterComboItems is still null. IntegerRangeParam is not null-checked on
                    // this path.
                    if (e.Key != Key.Tab && ParameterComboItems == null)
                    {
                        IntegerRangeParam.StartDropDown(StaticData.SqlConnectionString!);
                    }
                }
                // Other characters just open the combo if not open already
                else if (e.Key != Key.Tab && ParameterComboItems == null && IntegerRangeParam != null)
                {
                    IntegerRangeParam.StartDropDown(StaticData.SqlConnectionString!);
                }
            }
            else
            {
                e.Handled = true;
            }
        }

        private void comboBox_PreviewKeyDownProcess(object sender, KeyEventArgs e)
        {
            // Backspace and Down are routed through the KeyDown logic during the preview stage,
            // before the combo box acts on them itself.
            if (ComboBox_PreviewKeyDownProcessBase(e.Key))
            {
                comboBox_KeyDownProcess(sender, e);
            }
        }


        /// <summary>
        /// Handles the Loaded event of the ReportParameterControlBase control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void ReportParameterControlBase_Loaded(object sender, RoutedEventArgs e)
        {
            if (!this.IsRequired) return;

            titlecaption.Foreground = RequiredTitleColor;
        }

        /// <summary>
        /// Handles the DropDownClosed event of the comboBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void comboBox_DropDownClosed(object sender, EventArgs e)
        {
            // Combobox will always have the end of the EditableText visible
            // No matter how long or short the text is, when the focus is lost the text will show starting at the first
            // character rather than the end of the text.
            MoveSelectionToHome(sender);
        }

        private void comboBox_OnDropDownOpened(object sender, EventArgs e)
        {
            // The list is reloaded when it is null or empty, so opening the drop-down again after
            // an empty result queries the database again.
            if (IntegerRangeParam != null && (ParameterComboItems == null || ParameterComboItems.Count == 0))
            {
                IntegerRangeParam.StartDropDown(StaticData.SqlConnectionString!);
            }
        }

        /// <summary>
        /// Handles the LostFocus event of the comboBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void comboBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Combobox will always have the end of the EditableText visible
            // No matter how long or short the text is, when the focus is lost the text will show starting at the first
            // character rather than the end of the text.

            MoveSelectionToHome(sender);
        }

        private void comboBoxStart_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // When an editable list combo box loses focus with no text and no selection, its value
            // is cleared so that no stale number is kept.
            if (!string.IsNullOrEmpty(IntegerRangeParam?.ReportParameter.ListSqlStatement) &&
                string.IsNullOrEmpty(comboBoxStart.Text) && comboBoxStart.SelectedItem == null &&
                IntegerRangeParam.ReportParameter.IsComboEditable)
            {
                StartValue = null;
            }
        }

        private void comboBoxEnd_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(IntegerRangeParam?.ReportParameter.ListSqlStatement) &&
                string.IsNullOrEmpty(comboBoxEnd.Text) && comboBoxEnd.SelectedItem == null &&
                IntegerRangeParam.ReportParameter.IsComboEditable)
            {
                EndValue = null;
            }
        }

        private void comboBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(IntegerRangeParam?.ReportParameter.ListSqlStatement) &&
                string.IsNullOrEmpty(((ComboBox) sender).Text) && ((ComboBox) sender).SelectedItem == null &&
                IntegerRangeParam.ReportParameter.IsComboEditable)
            {
                switch (((ComboBox) sender).Name)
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
