/*
 * Builds a list of text ranges for one report parameter. The user fills start and end combo boxes
 * or ticks a no-start or no-end box. The add button validates that input, turns it into a
 * CrystalRangeParameterItem and passes it to ItemAdd, which checks the order again, sets the
 * display text and appends the item to CrystalParameterItemList. The delete button removes an
 * entry from that list, and the combo handlers keep the start of the edit text in view.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using DravelorReportViewer.ViewModel;

// ReSharper disable InconsistentNaming

namespace DravelorReportViewer.Views.ParameterControls
{
    /// <summary>
    /// Interaction logic for StringRangeMulti.xaml
    /// </summary>
    public partial class StringRangeMulti : ReportParameterControlBase
    {
        /// <summary>
        /// String value - Beginning of the Text Range
        /// </summary>
        public static readonly DependencyProperty StartValueProperty = DependencyProperty.Register("StartValue", typeof(string), typeof(StringRangeMulti),new PropertyMetadata(string.Empty));
        public string StartValue
        {
            get => (string)GetValue(StartValueProperty);
            set => SetValue(StartValueProperty ,value);
        }
        /// <summary>
        /// String value - End of the Text Range
        /// </summary>
        public static readonly DependencyProperty EndValueProperty = DependencyProperty.Register("EndValue", typeof(string), typeof(StringRangeMulti), new PropertyMetadata(string.Empty));
        public string EndValue
        {
            get => (string)GetValue(EndValueProperty);
            set => SetValue(EndValueProperty ,value);
        }

        /// <summary>
        /// List of the range items that make up the parameter
        /// </summary>
        public static readonly DependencyProperty CrystalParameterItemListProperty = DependencyProperty.Register("CrystalParameterItemList", typeof(ObservableCollection<CrystalRangeParameterItem>), typeof(StringRangeMulti));
        /// <summary>
        /// Created for each instance in the constructor; ItemAdd and the delete handler expect it
        /// to be non-null.
        /// </summary>
        public ObservableCollection<CrystalRangeParameterItem> CrystalParameterItemList
        {
            get => (ObservableCollection<CrystalRangeParameterItem>)GetValue(CrystalParameterItemListProperty);
            set => SetValue(CrystalParameterItemListProperty , value);
        }

        /// <summary>
        /// Provide the Selected Parameter Item
        /// </summary>
        public static readonly DependencyProperty SelectedParameterItemProperty = DependencyProperty.Register("SelectedParameterItem", typeof(CrystalRangeParameterItem), typeof(StringRangeMulti));
        /// <summary>
        /// Used by the delete handler only when the clicked button carries no range item of its
        /// own.
        /// </summary>
        public CrystalRangeParameterItem SelectedParameterItem
        {
             get => (CrystalRangeParameterItem)GetValue(SelectedParameterItemProperty);
             set => SetValue(SelectedParameterItemProperty,value);
        }

        /// <summary>
        /// Wrapper for the relevant databindings
        /// </summary>
        public static readonly DependencyProperty StartParameterComboItemsProperty = DependencyProperty.Register("StartParameterComboItems", typeof(ObservableCollection<string>), typeof(StringRangeMulti));
        public ObservableCollection<string> StartParameterComboItems
        {
             get => (ObservableCollection<string>)GetValue(StartParameterComboItemsProperty);
             set => SetValue(StartParameterComboItemsProperty,value);
        }

        public static readonly DependencyProperty EndParameterComboItemsProperty = DependencyProperty.Register("EndParameterComboItems", typeof(ObservableCollection<string>), typeof(StringRangeMulti));
        public ObservableCollection<string> EndParameterComboItems
        {
            get => (ObservableCollection<string>)GetValue(EndParameterComboItemsProperty);
            set => SetValue(EndParameterComboItemsProperty,value);
        }
        /// <summary>
        /// The list is assigned before InitializeComponent, so XAML bindings find it already
        /// present and each control owns a separate collection.
        /// </summary>
        public StringRangeMulti()
        {
            SetValue(CrystalParameterItemListProperty,new ObservableCollection<CrystalRangeParameterItem>());
            InitializeComponent();
            
        }
        /// <summary>
        /// The checks run in order, and each one ends the click on failure: both no-value boxes
        /// ticked, start above end, missing start, missing end. The item is added and the inputs
        /// are cleared only when all checks pass.
        /// </summary>
        private void addbtn_Click(object sender, RoutedEventArgs e)
        {
            if (NoStartValue & NoEndValue)
            {
                MessageBox.Show("Only one (No Value) box may be checked","Validation problem",MessageBoxButton.OK,MessageBoxImage.Warning);
                NoStartValue = false;
                NoEndValue = false;
                return;
            }
            var startvalue = StartValue;    //Don't want to upset the uI values - will need them again
            var endvalue =EndValue;
            
            // Keeps only the text before the first " | ", so a picked entry such as "AB | Alpha"
            // is stored as "AB" while the box still shows the full entry.
            var idx = StartValue.IndexOf(" | ", System.StringComparison.Ordinal);
            if(idx!=-1) startvalue = StartValue.Substring(0,idx);
            
            idx = EndValue.IndexOf(" | ", System.StringComparison.Ordinal);
            if(idx!=-1) endvalue = EndValue.Substring(0,idx);
            
            if (!NoStartValue & !NoEndValue)
            {
                // The comparison is ordinal and case-insensitive, so "b" against "A" counts as
                // greater and the end text is cleared for re-entry. With either no-value box
                // ticked, the order is not checked.
                if (string.Compare(startvalue, endvalue, System.StringComparison.OrdinalIgnoreCase) > 0)
                {
                    MessageBox.Show("The starting value cannot be greater than the ending value","Validation Problem",MessageBoxButton.OK,MessageBoxImage.Exclamation);
                    EndValue = string.Empty;
                    return;
                }
            }
            // A ticked no-start box allows an empty start, and the end check below works the same
            // way.
            if(startvalue=="" & !NoStartValue)
            {
                MessageBox.Show("You must specify a starting value", "Validation Problem",MessageBoxButton.OK,MessageBoxImage.Exclamation);
                return;
            }
            if (endvalue == "" & !NoEndValue)
            {
                MessageBox.Show("You must specify an ending value", "Validation Problem",MessageBoxButton.OK,MessageBoxImage.Exclamation);
                return;
            }
            // The item keeps the raw start and end text even when a no-value box is ticked.
            // ItemAdd can still reject it after showing its own message, but the inputs below are
            // reset either way.
            var rangeItem = new CrystalRangeParameterItem { EndText = endvalue, StartText = startvalue, NoStartCheck = NoStartValue, NoEndCheck = NoEndValue  };
            ItemAdd(rangeItem);
           
            NoEndValue=false; //reset flags
            NoStartValue=false;

            EndValue = string.Empty;
            StartValue = string.Empty;
        }

        /// <summary>
        /// Removes the row whose X button was clicked, through its DataContext. Otherwise it
        /// removes the ListBox's selected item when there is one.
        /// </summary>
        private void delbtn_Click(object sender, RoutedEventArgs e)
        {
            // try for the dataitem from the listbox
            var button = e.Source as Button;
            // In a list row, the button's DataContext is that row's range item. Removing an item
            // that is not in the list changes nothing.
            var itm = button?.DataContext as CrystalRangeParameterItem;
            if (itm != null)
                CrystalParameterItemList.Remove(itm);
            else if (SelectedParameterItem != null)
                CrystalParameterItemList.Remove(SelectedParameterItem);
        }

        /// <summary>
        /// Method for adding a new range item to the List for this control.
        /// Available to external code
        /// </summary>
        /// <param name="rangeItem">Item to add to the List</param>
        public void ItemAdd(CrystalRangeParameterItem rangeItem)
        {
            // Works on local copies so the no-value labels affect only the display text and never
            // the item's StartText or EndText.
            var startvalue = rangeItem.StartText;
            var endvalue = rangeItem.EndText;
            var noStartValue = rangeItem.NoStartCheck;
            var noendValue = rangeItem.NoEndCheck;
            
            if (noStartValue)
                startvalue = "No Start";
            if(noendValue)
                endvalue = "No End";
            // Repeats the order check because callers of this public method bypass the add
            // button's validation. A rejected item is not added.
            if (!noStartValue && !noendValue)
            {
                if (string.Compare(startvalue, endvalue, System.StringComparison.OrdinalIgnoreCase) > 0)
                {
                    MessageBox.Show("The starting value cannot be greater than the ending value","Validation Problem",MessageBoxButton.OK,MessageBoxImage.Exclamation);
                    return;
                }
            }

            // For start "A" and end "M" this gives "[  A    Thru    M   ]"; with no-start ticked
            // it reads "[  No Start    Thru    M   ]".
            var displayText = "[  " + startvalue + "    Thru    " + endvalue + "   ]"; 
            rangeItem.DisplayText = displayText;
            CrystalParameterItemList.Add(rangeItem);
        }

        /// <summary>
        /// Removes one trailing required marker from the title and colors the caption, as the other
        /// parameter controls do.
        /// </summary>
        private void ReportParameterControlBase_Loaded(object sender, RoutedEventArgs e)
        {
            if(!ParameterTitle.EndsWith(RequiredParameterIdentifier)) return;
            //detected required parameter
            ParameterTitle = ParameterTitle.Substring(0, ParameterTitle.Length - 1);
            titlecaption.Foreground = RequiredTitleColor;
        }

        /// <summary>
        /// On drop-down close or focus loss, each combo handler scrolls the edit text back to its
        /// start so long entries show their beginning.
        /// </summary>
        private void comboBoxStart_DropDownClosed(object sender, System.EventArgs e)
        {
            MoveSelectionToHome(sender);
        }

        private void comboBoxEnd_DropDownClosed(object sender, System.EventArgs e)
        {
            MoveSelectionToHome(sender);
        }

        private void comboBoxStart_LostFocus(object sender, RoutedEventArgs e)
        {
            MoveSelectionToHome(sender);
        }

        private void comboBoxEnd_LostFocus(object sender, RoutedEventArgs e)
        {
            MoveSelectionToHome(sender);
        }
    }
}
