/*
 * A report-parameter control that lets the user build a list of string values, entered either as
 * free text or through a combo box. The combo box is used when the parameter has a list SQL
 * statement, and it may be editable. ParameterValue holds the current entry and decides whether
 * the stored value or the combo's typed text wins. The add button copies that entry into
 * ParameterItemList as a bracketed row and then clears it. Key, drop-down and focus handlers load
 * the combo items on demand through StringSingleMultiParam.StartDropDown and keep the typed text
 * and the stored value in step.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Windows.Input;
using CogUiFramework.CogUiBase.WpfMessageBox;
using IntelliReports.Model;
using IntelliReports.Modules;
using Syncfusion.Windows.Controls.Input;
using Syncfusion.Windows.Tools.Controls;
using Galteza.Data.Common;

namespace IntelliReports.Controls.Parameters
{
    /// <summary>
    /// Interaction logic for StringSingleMulti.xaml
    /// </summary>
    public partial class StringSingleMulti : ReportParameterControlBase
    {
        public StringSingleMulti()
        {
            // Each instance gets its own list before the XAML loads, because the registered
            // default is null and ItemAdd and the delete handler call Add and Remove on this list
            // without a null check.
            SetValue(ParameterItemListProperty, new ObservableCollection<RangeParameterItem>());
            InitializeComponent();
        }

        /// <summary>
        /// The getter and setter of ParameterValue and most handlers read ReportParameter from this
        /// through "?.", so they act differently until it is assigned.
        /// </summary>
        public RvStringSingleMultiParam StringSingleMultiParam { get; set; }
        #region Parameter Property Region

        public static readonly DependencyProperty ParameterValueProperty =
                DependencyProperty.Register("ParameterValue", typeof(string), typeof(StringSingleMulti),
                    new PropertyMetadata(string.Empty));

        /// <summary>
        /// The getter and setter choose between three modes: plain text (no list SQL), a fixed
        /// combo, and an editable combo in which typed text can override the stored value.
        /// </summary>
        public string ParameterValue
        {
            get
            {
                if (string.IsNullOrEmpty(this.StringSingleMultiParam?.ReportParameter.ListSqlStatement))
                {
                    return (string)GetValue(ParameterValueProperty);
                }
                else
                {
                    if (this.StringSingleMultiParam.ReportParameter.IsComboEditable)
                    {
                        var retValueEditable = (string)GetValue(ParameterValueProperty);

                        // Typed text wins when nothing is stored yet, or when it differs from the
                        // selected item's DisplayValue. With no selection the "?." gives null, so
                        // any non-empty text differs. For example, if "North" is selected and the
                        // user types "Nor", the result is "Nor".
                        if (string.IsNullOrEmpty(retValueEditable) ||
                            (comboBoxStart.Text != string.Empty &&
                            ((StringItem)comboBoxStart.SelectedItem)?.DisplayValue != comboBoxStart.Text))
                        {
                            retValueEditable = comboBoxStart.Text;
                        }

                        return retValueEditable;
                    }
                    else
                    {
                        return (string)GetValue(ParameterValueProperty);
                    }
                }
            }
            set
            {
                if (string.IsNullOrEmpty(this.StringSingleMultiParam?.ReportParameter.ListSqlStatement))
                {
                    SetValue(ParameterValueProperty, value);
                }
                else
                {
                    if (this.StringSingleMultiParam.ReportParameter.IsComboEditable)
                    {
                        // && binds tighter than ||. The incoming value is replaced by the combo
                        // text when it is empty and the parameter is not being cleared, or when it
                        // is non-empty while a selected item's DisplayValue differs from non-empty
                        // typed text.
                        if (string.IsNullOrEmpty(value) && !this.StringSingleMultiParam.ClearingParameter ||
                            !string.IsNullOrEmpty(value) &&
                            comboBoxStart.Text != string.Empty &&
                            comboBoxStart.SelectedItem != null &&
                            ((StringItem)comboBoxStart.SelectedItem)?.DisplayValue != comboBoxStart.Text)
                        {
                            value = comboBoxStart.Text;
                        }

                        SetValue(ParameterValueProperty, value);

                        // While the parameter is being cleared, the visible text is emptied.
                        // Otherwise the text is refilled from ParameterValue only when it is empty
                        // or does not match the selection, so text the user has typed is not
                        // overwritten.
                        if (this.StringSingleMultiParam.ClearingParameter)
                        {
                            comboBoxStart.Text = string.Empty;
                        }
                        else if (string.IsNullOrEmpty(comboBoxStart.Text) ||
                                 (comboBoxStart.SelectedItem as StringItem)?.DisplayValue != comboBoxStart.Text)
                            comboBoxStart.Text = ParameterValue;
                    }
                    else
                    {
                        SetValue(ParameterValueProperty, value);
                    }
                }
            }
        }

        /// <summary>
        /// Holds the StringItem entries behind the combo. The key and drop-down handlers treat null
        /// or empty as "not loaded yet".
        /// </summary>
        public static readonly DependencyProperty ParameterComboItemsProperty =
            DependencyProperty.Register("ParameterComboItems", typeof(ObservableCollection<StringItem>),
                typeof(StringSingleMulti), new PropertyMetadata(null));
        public ObservableCollection<StringItem> ParameterComboItems
        {
            get => (ObservableCollection<StringItem>)GetValue(ParameterComboItemsProperty);
            set => SetValue(ParameterComboItemsProperty, value);
        }

        /// <summary>
        /// Holds the values added so far, one RangeParameterItem per row, shown with their
        /// DisplayText.
        /// </summary>
        public static readonly DependencyProperty ParameterItemListProperty =
            DependencyProperty.Register("ParameterItemList", typeof(ObservableCollection<RangeParameterItem>),
                typeof(StringSingleMulti), new PropertyMetadata(null));
        public ObservableCollection<RangeParameterItem> ParameterItemList
        {
            get => (ObservableCollection<RangeParameterItem>)GetValue(ParameterItemListProperty);
            set => SetValue(ParameterItemListProperty, value);
        }

        /// <summary>
        /// The row currently selected in the list. The delete handler falls back to it when the
        /// clicked button carries no row.
        /// </summary>
        public static readonly DependencyProperty SelectedParameterItemProperty =
            DependencyProperty.Register("SelectedParameterItem", typeof(RangeParameterItem),
                typeof(StringSingleMulti), new PropertyMetadata(null));
        public RangeParameterItem SelectedParameterItem
        {
            get => (RangeParameterItem)GetValue(SelectedParameterItemProperty);
            set => SetValue(SelectedParameterItemProperty, value);
        }

        #endregion

        private void comboBox_KeyDownProcess(object sender, KeyEventArgs e)
        {
            // We first need to check if the key is navigation (i.e., pressing the space bar will remove the selected item; 
            // that is the reason for checking it) and if the control has IsAllowCustomText = False;
            // otherwise, the textbox will show its text when the drop down list appears at the top of the screen.
            if (ComboBox_KeyDownProcessBase(e.Key))
            {
                // Backspace on a non-editable combo clears the whole value. On an editable combo
                // it only starts loading the items if they are not loaded yet, and otherwise it
                // falls through to normal text editing.
                if (e.Key == Key.Back)
                {
                    if (StringSingleMultiParam?.ReportParameter.IsComboEditable != true)
                    {
                        ParameterValue = string.Empty;
                        return;
                    }
                    else
                    if (e.Key != Key.Tab && ParameterComboItems == null)
                    {
                        StringSingleMultiParam.StartDropDown(StaticData.SqlConnectionString);
                        return;
                    }
                }
                else
                if (e.Key != Key.Tab && ParameterComboItems == null && this.StringSingleMultiParam != null)
                {
                    this.StringSingleMultiParam.StartDropDown(StaticData.SqlConnectionString);
                    return;
                }
            }
            else
            {
                // Keys the base check rejects are marked handled, so the combo box never processes
                // them.
                e.Handled = true;
            }
        }

        private void comboBox_PreviewKeyDownProcess(object sender, KeyEventArgs e)
        {
            // This is just to handle de ESC and ENTER keys when the DropDownIsOpen = True;
            // Without this process, the ENTER will revert the drop down displayment and ESC key will 
            // Remove the focus from the control.
            if (ComboBox_PreviewKeyDownProcessBase(e.Key))
            {
                // Only keys that the preview base check accepts are passed on to the normal
                // key-down logic.
                comboBox_KeyDownProcess(sender, e);
            }
        }

        private void addbtn_Click(object sender, RoutedEventArgs e)
        {
            //check to ensure a value is specified
            if (string.IsNullOrEmpty(ParameterValue))
            {
                WpfMessageBox.Show("You must specify a value", "Validation Problem", MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return;
            }

            //store start parameter value in list
            ItemAdd(new RangeParameterItem { StartText = ParameterValue });
            // The combo text is cleared before ParameterValue. Otherwise, in editable mode, the
            // setter would see an empty value with no clearing flag and copy the old typed text
            // back in.
            if (!string.IsNullOrEmpty(this.StringSingleMultiParam?.ReportParameter.ListSqlStatement)) 
                comboBoxStart.Text = string.Empty;
            ParameterValue = string.Empty;
        }

        private void delbtn_Click(object sender, RoutedEventArgs e)
        {
            // The row whose Remove button was clicked goes before a selected row.
            if ((e.Source as System.Windows.Controls.Button)?.DataContext is RangeParameterItem rangeParameterItem)
            {
                // A button's DataContext is the row it sits in, so the row's own Remove button
                // deletes that row even when another row is selected.
                ParameterItemList.Remove(rangeParameterItem);
            }
            else if (SelectedParameterItem != null)
            {
                ParameterItemList.Remove(SelectedParameterItem);
            }
        }

        public void ItemAdd(RangeParameterItem rangeItem)
        {
            // For example, a StartText of "ABC" is shown as "[  ABC  ]".
            rangeItem.DisplayText = "[  " + rangeItem.StartText + "  ]";
            ParameterItemList.Add(rangeItem);
        }

        private void userControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Only required parameters get the highlighted title colour. Optional ones keep the
            // colour set in XAML.
            if (IsRequired == false)
                return;

            titlecaption.Foreground = RequiredTitleColor;
        }

        #region Fixed dropdown selection for Arabic characters

        private void comboBoxStart_DropDownClosed(object sender, EventArgs e)
        {
            // Closing the drop-down and losing focus both call the same helper, passing the combo
            // box as the sender.
            MoveSelectionToHome(sender);
        }

        private void comboBoxStart_OnDropDownOpened(object sender, EventArgs e)
        {
            if (this.StringSingleMultiParam != null)
            {
                // Items are requested only when none are loaded, so reopening the drop-down after
                // a successful load does not call StartDropDown again.
                if (ParameterComboItems == null || ParameterComboItems.Count == 0)
                {
                    this.StringSingleMultiParam.StartDropDown(StaticData.SqlConnectionString);
                }
            }   
        }


        private void comboBoxStart_LostFocus(object sender, RoutedEventArgs e)
        {
            MoveSelectionToHome(sender);
        }

        private void comboBoxStart_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            //IRS-701 - For editable combo, when user types to search in the combo and then presses the Tab or Shift+Tab
            //the LostKeyboardFocus has different handling, so we need to take care of this
            if (!string.IsNullOrEmpty(this.StringSingleMultiParam?.ReportParameter.ListSqlStatement))
            {
                // When the user empties an editable combo and then tabs away with nothing
                // selected, the stored value is cleared as well. Otherwise the earlier value would
                // be kept.
                if (string.IsNullOrEmpty(comboBoxStart.Text) && comboBoxStart.SelectedItem == null && StringSingleMultiParam.ReportParameter.IsComboEditable)
                    ParameterValue = string.Empty;
            }
        }


        #endregion
    }
}
