using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
// ReSharper disable InconsistentNaming

namespace DravelorReportViewer.Views.ParameterControls
{
    /// <summary>
    /// Shared dependency properties for the parameter controls. Derived XAML binds to them by name
    /// through RelativeSource, so renaming a registration string silently breaks those bindings.
    /// </summary>
    public class ReportParameterControlBase : UserControl
    {
        
        
        /// <summary>
        /// A single character. The Loaded handlers strip exactly one character on the strength of
        /// this, so a longer marker would leave part of it in the title.
        /// </summary>
        protected const string RequiredParameterIdentifier = "!";  //!
        //All #Region properties must be referenced exactly from XAML
        #region DependencyPropertyDefinitions

        public void MoveSelectionToHome(object sender)
        {
            // The cast throws if the sender is not a ComboBox. The PART_EditableTextBox lookup
            // returns null for a non-editable combo, and the scroll is then skipped.
            var combo = (ComboBox)sender;
            var editText = (TextBox)combo?.Template.FindName("PART_EditableTextBox", combo);
            editText?.ScrollToHome();
        }
        /// <summary>
        ///  Checkbox (Save Param.) on UI
        /// Bound to Databinding
        /// RelativeSource={RelativeSource  Self} 
        /// </summary>
        public static readonly DependencyProperty SaveParameterProperty = DependencyProperty.Register("SaveParameter", typeof(bool), typeof(ReportParameterControlBase), new PropertyMetadata(false));

        public bool SaveParameter
        {
             get => (bool)GetValue(SaveParameterProperty);
             set => SetValue(SaveParameterProperty,value);
        }

        public static readonly DependencyProperty ParameterTitleProperty = DependencyProperty.Register("ParameterTitle", typeof(string), typeof(ReportParameterControlBase), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Name of the parameter for UI
        /// </summary>
        public string ParameterTitle
        {
            get => (string)GetValue(ParameterTitleProperty);
            set => SetValue(ParameterTitleProperty,value);
        }

        public static readonly DependencyProperty NoEndValueProperty = DependencyProperty.Register("NoEndValue", typeof(bool), typeof(ReportParameterControlBase), new PropertyMetadata(false));

        /// <summary>
        /// Checkbox (No End Value) on UI
        /// </summary>
        public bool NoEndValue
        {
            get => (bool)GetValue(NoEndValueProperty);
            set => SetValue(NoEndValueProperty,value);
        }

        public static readonly DependencyProperty NoStartValueProperty = DependencyProperty.Register("NoStartValue", typeof(bool), typeof(ReportParameterControlBase), new PropertyMetadata(false));

        /// <summary>
        /// Corresponds to Checkbox (No Start Value) on UI
        /// </summary>
        public bool NoStartValue
        {
             get => (bool)GetValue(NoStartValueProperty);
             set => SetValue(NoStartValueProperty,value);
        }

        /// <summary>
        /// The default brush instance is shared by every control, so it must not be modified in
        /// place.
        /// </summary>
        public static readonly DependencyProperty RequiredTitleColorProperty = DependencyProperty.Register("RequiredTitleColor", typeof(Brush), typeof(ReportParameterControlBase), new PropertyMetadata(new SolidColorBrush(Colors.Blue)));
        /// <summary>
        /// Style Resource Key for Brush - Colored title when parameter is required
        /// </summary>
        public Brush RequiredTitleColor
        {
             get => (Brush)GetValue(RequiredTitleColorProperty);
             set => SetValue(RequiredTitleColorProperty,value);
        }

        #endregion


    }
}
