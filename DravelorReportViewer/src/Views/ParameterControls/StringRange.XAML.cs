/*
 * Edits a text-range report parameter with start and end strings, both empty by default, plus a
 * Range item that starts out null. No property here has a change callback, so any link between
 * Range and the two strings lies in the bindings. The code-behind only marks required titles and
 * keeps the start of each combo box's edit text in view after its drop-down closes.
 */
using System.Windows;
using DravelorReportViewer.ViewModel;

// ReSharper disable InconsistentNaming

namespace DravelorReportViewer.Views.ParameterControls
{
    /// <summary>
    /// Interaction logic for StringRange.xaml
    /// </summary>
    public partial class StringRange : ReportParameterControlBase
    {
        
        public static readonly DependencyProperty StartValueProperty = DependencyProperty.Register("StartValue", typeof(string), typeof(StringRange),new PropertyMetadata(string.Empty));
        /// <summary>
        /// String value - Beginning of the Text Range
        /// </summary>
        public string StartValue
        {
            get => (string)GetValue(StartValueProperty);
            set => SetValue(StartValueProperty ,value);
        }

        public static readonly DependencyProperty EndValueProperty = DependencyProperty.Register("EndValue", typeof(string), typeof(StringRange), new PropertyMetadata(string.Empty));
        /// <summary>
        /// String value - End of the Text Range
        /// </summary>
        public string EndValue
        {
             get => (string)GetValue(EndValueProperty);
             set => SetValue(EndValueProperty,value);
        }

        public static readonly DependencyProperty RangeProperty = DependencyProperty.Register("Range", typeof(CrystalRangeParameterItem), typeof(StringRange));
        /// <summary>
        /// Exposes a CrystalParameterItem to the Range Property 
        /// </summary>
        public CrystalRangeParameterItem Range
        {
            get => (CrystalRangeParameterItem)GetValue(RangeProperty);
            set => SetValue(RangeProperty, value);
        }
        public StringRange()
        {
            InitializeComponent();
        }
        /// <summary>
        /// A title such as "Customer!" is shown as "Customer" in the required color; only one
        /// trailing marker is removed.
        /// </summary>
        private void ReportParameterControlBase_Loaded(object sender, RoutedEventArgs e)
        {
            if(!ParameterTitle.EndsWith(RequiredParameterIdentifier)) return;
            //detected required parameter
            ParameterTitle = ParameterTitle.Substring(0, ParameterTitle.Length - 1);
            titlecaption.Foreground = RequiredTitleColor;
        }

        /// <summary>
        /// Scrolls the combo box's editable text box back to its first character, so a long chosen
        /// value shows its beginning.
        /// </summary>
        private void comboBoxStart_DropDownClosed(object sender, System.EventArgs e)
        {
            MoveSelectionToHome(sender);
        }

        /// <summary>
        /// Does the same for the end-of-range combo box.
        /// </summary>
        private void comboBoxEnd_DropDownClosed(object sender, System.EventArgs e)
        {
            MoveSelectionToHome(sender);
        }
    }
}
