/*
 * Code-behind for two WPF parameter input controls built on ReportParameterControlBase.
 * StringSingle holds one string chosen from or typed into a combo box, and returns only the text
 * before the " | " separator that SQL-built combo rows carry. StringSingleMulti collects several
 * values as CrystalRangeParameterItem rows through add and delete buttons. Both controls strip a
 * trailing "!" from the title on load and colour the title to mark the parameter as required.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Markup;

namespace DravelorReportViewer.Views.ParameterControls
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using DravelorReportViewer.ViewModel;


    /// <summary>
    /// StringSingle.xaml
    /// </summary>
    [DesignerCategory("UserControl")]
    public partial class StringSingle : ReportParameterControlBase
    {
        /// <summary>
        /// The empty-string default keeps the getter's IndexOf from meeting null before a value is
        /// bound.
        /// </summary>
        public static readonly DependencyProperty ParameterValueProperty = DependencyProperty.Register
        ("ParameterValue", typeof(string), typeof(StringSingle),
            new PropertyMetadata(string.Empty));

        public string ParameterValue
        {
            get
            {
                var retVal = (string)GetValue(ParameterValueProperty);
                // A combo row "A1  | Alpha " gives "A1 ", keeping the trailing space; typed text
                // without the separator is returned whole.
                var point = retVal.IndexOf(" | ", StringComparison.Ordinal);
                return point == -1 ? retVal : retVal.Substring(0, retVal.IndexOf(" | ", StringComparison.Ordinal));
            }

            set { SetValue(ParameterValueProperty, value); }
        }

        public static readonly DependencyProperty ParameterComboItemsProperty =
            DependencyProperty.Register
                ("ParameterComboItems", typeof(ObservableCollection<string>), typeof(StringSingle),
                    new PropertyMetadata(null));

        public ObservableCollection<string> ParameterComboItems
        {
            get { return (ObservableCollection<string>)GetValue(ParameterComboItemsProperty); }
            set { SetValue(ParameterComboItemsProperty, value); }
        }

        public StringSingle()
        {
            // A new collection is set per instance because a collection given as a
            // PropertyMetadata default would be shared by every control.
            SetValue(ParameterComboItemsProperty, new ObservableCollection<string>());

            InitializeComponent();
        }

        #region EventHandlers

        private void ReportParameterControlBase_Loaded(object sender, RoutedEventArgs e)
        {
            // A title such as "Total!" is shown as "Total" in RequiredTitleColor; titles without
            // "!" are left as they are.
            if (!ParameterTitle.EndsWith("!"))
                return;
            ParameterTitle = ParameterTitle.Substring(0, ParameterTitle.Length - 1);
            titlecaption.Foreground = RequiredTitleColor;
        }


        /// <summary>
        /// Closing the drop-down and losing focus both call the base class's MoveSelectionToHome.
        /// </summary>
        private void comboBoxValue_DropDownClosed(object sender, EventArgs e)
        {
            MoveSelectionToHome(sender);
        }


        private void comboBoxValue_LostFocus(object sender, RoutedEventArgs e)
        {
            MoveSelectionToHome(sender);
        }

        #endregion // EventHandlers
    }

    [DesignerCategory("UserControl")]
    public partial class StringSingleMulti : ReportParameterControlBase, IComponentConnector, IStyleConnector
    {
        public static readonly DependencyProperty ParameterValueProperty = DependencyProperty.Register
        ("ParameterValue", typeof(string), typeof(StringSingleMulti),
            new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty SelectedParameterItemProperty = DependencyProperty.Register
        ("SelectedParameterItem", typeof(CrystalRangeParameterItem), typeof(StringSingleMulti),
            new PropertyMetadata(null));

        public static readonly DependencyProperty CrystalParameterItemListProperty = DependencyProperty.Register
        ("CrystalParameterItemListList", typeof(ObservableCollection<CrystalRangeParameterItem>),
            typeof(StringSingleMulti),
            new PropertyMetadata(null));

        public static readonly DependencyProperty ParameterComboItemsProperty =
            DependencyProperty.Register
                ("ParameterComboItems", typeof(ObservableCollection<string>), typeof(StringSingleMulti),
                    new PropertyMetadata(null));

        public StringSingleMulti()
        {
            // Each instance gets its own item list, for the same sharing reason as in
            // StringSingle. ParameterComboItems is not set here and stays null until assigned.
            SetValue(CrystalParameterItemListProperty,
                new ObservableCollection<CrystalRangeParameterItem>());

            InitializeComponent();
        }

        public string ParameterValue
        {
            get { return (string)GetValue(ParameterValueProperty); }
            set { SetValue(ParameterValueProperty, value); }
        }

        public CrystalRangeParameterItem SelectedParameterItem
        {
            get { return (CrystalRangeParameterItem)GetValue(SelectedParameterItemProperty); }
            set { SetValue(SelectedParameterItemProperty, value); }
        }

        public ObservableCollection<CrystalRangeParameterItem> CrystalParameterItemList
        {
            get { return (ObservableCollection<CrystalRangeParameterItem>)GetValue(CrystalParameterItemListProperty); }
            set { SetValue(CrystalParameterItemListProperty, value); }
        }

        public ObservableCollection<string> ParameterComboItems
        {
            get { return (ObservableCollection<string>)GetValue(ParameterComboItemsProperty); }
            set { SetValue(ParameterComboItemsProperty, value); }
        }

        #region Event Handlers

        /// <summary>
        /// Empty input only shows a warning. Otherwise the value is added as a new row and the
        /// entry is cleared for the next value.
        /// </summary>
        private void addbtn_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(ParameterValue))
                MessageBox.Show("You must specify a value", "Validation Problem", MessageBoxButton.OK,
                    MessageBoxImage.Warning);
            else
            {
                ItemAdd(new CrystalRangeParameterItem { StartText = ParameterValue });
                ParameterValue = string.Empty;
            }
        }

        /// <summary>
        /// Removes the row whose X button raised the event, taken from that button's DataContext.
        /// Otherwise it removes the selected row when there is one.
        /// </summary>
        private void delbtn_Click(object sender, RoutedEventArgs e)
        {
            var button = e.Source as Button;
            if (button?.DataContext is CrystalRangeParameterItem item)
                CrystalParameterItemList.Remove(item);
            else if (SelectedParameterItem != null)
                CrystalParameterItemList.Remove(SelectedParameterItem);
        }

        #endregion // Event Handlers

        #region Private Methods

        public void ItemAdd(CrystalRangeParameterItem rangeItem)
        {
            var valStart = rangeItem.StartText;
            // The value "A1" is displayed as "[  A1  ]".
            rangeItem.DisplayText = "[  " + valStart + "  ]";

            CrystalParameterItemList.Add(rangeItem);
        }

        /// <summary>
        /// Same required-title handling as StringSingle.
        /// </summary>
        private void userControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (!ParameterTitle.EndsWith("!"))
                return;
            ParameterTitle = ParameterTitle.Substring(0, ParameterTitle.Length - 1);
            titlecaption.Foreground = RequiredTitleColor;
        }

        /// <summary>
        /// Both handlers call MoveSelectionToHome, as in StringSingle.
        /// </summary>
        private void comboBoxStart_DropDownClosed(object sender, EventArgs e)
        {
            MoveSelectionToHome(sender);
        }

        private void comboBoxStart_LostFocus(object sender, RoutedEventArgs e)
        {
            MoveSelectionToHome(sender);
        }

        #endregion // Private Methods
    }
}
