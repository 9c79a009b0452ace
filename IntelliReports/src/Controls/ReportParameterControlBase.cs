using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Galteza.Data.Extensions;

namespace IntelliReports.Controls
{
    /// <summary>
    /// Base class for the report parameter controls, holding the shared title, save, required,
    /// open-ended and combo flags, plus key filters that the derived controls call from their combo
    /// box handlers.
    /// </summary>
    public class ReportParameterControlBase : UserControl
    {
        /// <summary>
        /// Editing and navigation keys that every key filter lets through, even in the numbers-only
        /// filter.
        /// </summary>
        private static readonly Key[] BackDownTabKeys = [Key.Back, Key.Down, Key.Tab, Key.Delete];
        /// <summary>
        /// Decimal point and minus keys, from both the main keyboard and the keypad, that the
        /// numeric filter lets through as well as the digits.
        /// </summary>
        private static readonly Key[] NumericSpecialKeys = [Key.OemPeriod, Key.Decimal, Key.Subtract, Key.OemMinus];
        /// <summary>
        /// Keys that ComboBox_KeyDownProcessBase rejects even though they fall inside its accepted
        /// key spans; the exclusion is checked last, so it overrides those spans.
        /// </summary>
        private static readonly Key[] OemQuotesAndSevenKeys = [Key.OemComma, Key.OemQuotes, Key.D7];


        /// <summary>
        ///     Save Parameter
        /// </summary>
        public static readonly DependencyProperty SaveParameterProperty =
            DependencyProperty.Register("SaveParameter", typeof(bool), typeof(ReportParameterControlBase), new PropertyMetadata(default(bool)));
        public bool SaveParameter
        {
            get { return (bool)GetValue(SaveParameterProperty); }
            set { SetValue(SaveParameterProperty, value); }
        }


        /// <summary>
        /// The parameter title property
        /// </summary>
        public static readonly DependencyProperty ParameterTitleProperty =
            DependencyProperty.Register("ParameterTitle", typeof(string), typeof(ReportParameterControlBase), new PropertyMetadata(default(string)));

        public string ParameterTitle
        {
            get { return (string)GetValue(ParameterTitleProperty); }
            set { SetValue(ParameterTitleProperty, value); }
        }


        /// <summary>
        /// The no end value dependency property
        /// </summary>
        public static readonly DependencyProperty NoEndValueProperty =
            DependencyProperty.Register("NoEndValue", typeof(bool), typeof(ReportParameterControlBase), new PropertyMetadata(false));

        /// <summary>
        /// True if no end value selected
        /// </summary>
        public bool NoEndValue
        {
            get { return (bool)GetValue(NoEndValueProperty); }
            set { SetValue(NoEndValueProperty, value); }
        }


        /// <summary>
        /// The no start value dependency property
        /// </summary>
        public static readonly DependencyProperty NoStartValueProperty =
            DependencyProperty.Register("NoStartValue", typeof(bool), typeof(ReportParameterControlBase), new PropertyMetadata(false));

        /// <summary>
        /// True if no start value selected
        /// </summary>
        public bool NoStartValue
        {
            get { return (bool)GetValue(NoStartValueProperty); }
            set { SetValue(NoStartValueProperty, value); }
        }


        /// <summary>
        /// The required title color dependency property
        /// </summary>
        public static readonly DependencyProperty RequiredTitleColorProperty =
            DependencyProperty.Register("RequiredTitleColor", typeof(Brush), typeof(ReportParameterControlBase), new PropertyMetadata(Brushes.Gold));

        /// <summary>
        /// The parameter title color
        /// </summary>
        /// <value>
        /// The color of the required title.
        /// </value>
        public Brush RequiredTitleColor
        {
            get { return (Brush)GetValue(RequiredTitleColorProperty); }
            set { SetValue(RequiredTitleColorProperty, value); }
        }


        /// <summary>
        /// The required dependency property
        /// </summary>
        public static readonly DependencyProperty IsRequiredProperty =
            DependencyProperty.Register("IsRequired", typeof(bool), typeof(ReportParameterControlBase), new PropertyMetadata(false));

        /// <summary>
        /// Gets or sets a value indicating whether this instance is required.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is required; otherwise, <c>false</c>.
        /// </value>
        public bool IsRequired
        {
            get { return (bool)GetValue(IsRequiredProperty); }
            set { SetValue(IsRequiredProperty, value); }
        }


        /// <summary>
        /// The free entry dependency property
        /// </summary>
        public static readonly DependencyProperty IsFreeEntryProperty =
            DependencyProperty.Register("IsFreeEntry", typeof(bool), typeof(ReportParameterControlBase), new PropertyMetadata(false));

        /// <summary>
        /// Gets or sets a value indicating whether the combobox content is free entry
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is free entry; otherwise, <c>false</c>.
        /// </value>
        public bool IsFreeEntry
        {
            get { return (bool)GetValue(IsFreeEntryProperty); }
            set { SetValue(IsFreeEntryProperty, value); }
        }


        /// <summary>
        /// The edit combo dependency property
        /// </summary>
        public static readonly DependencyProperty CbIsEditableProperty =
            DependencyProperty.Register("CbIsEditable", typeof(bool), typeof(ReportParameterControlBase), new PropertyMetadata(false));

        /// <summary>
        /// Gets or sets a value indicating whether the combobox is edittable
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is cb is editable; otherwise, <c>false</c>.
        /// </value>
        public bool CbIsEditable
        {
            get { return (bool)GetValue(CbIsEditableProperty); }
            set { SetValue(CbIsEditableProperty, value); }
        }


        /// <summary>
        /// Moves the selection to home.
        /// </summary>
        /// <param name="sender">The sender.</param>
        public static void MoveSelectionToHome(object sender)
        {
            // Combobox will always have the end of the EditableText visible
            // No matter how long or short the text is, when the focus is lost the text will show starting at the first
            // character rather than the end of the text.

            // Try and cast the sender as a Control
            var comboBoxBase = sender as Control;
            // If we didnt get a valid comboxbox, just return
            if (comboBoxBase == null) return;

            // Try and cast the editable text box
            var textBoxBase = comboBoxBase.Template.FindName("PART_EditableTextBox", comboBoxBase) as System.Windows.Controls.Primitives.TextBoxBase;
            // if the textboxbase is null just return
            if (textBoxBase == null) return;

            // Move to the first character for the combobox show the first text or placeholder
            textBoxBase.ScrollToHome();
        }

        /// <summary>
        /// Returns true for letters, digits, keypad and Oem keys, and for Back, Down, Tab and Delete,
        /// except the keys in OemQuotesAndSevenKeys. A false result leads IntegerRange to mark the
        /// key as handled, so the combo box never sees it.
        /// </summary>
        public static bool ComboBox_KeyDownProcessBase(Key key)
        {
            // The whole accept test is grouped before the negation, so a key in
            // OemQuotesAndSevenKeys is refused even when one of the spans also covers it.
            return (key.IsBetween(Key.D0, Key.Z) || key.IsBetween(Key.NumPad0, Key.Divide) || key.IsBetween(Key.Oem1, Key.Oem102) || key.IsInArray(BackDownTabKeys)) && !key.IsInArray(OemQuotesAndSevenKeys);
        }

        /// <summary>
        /// Decides whether a preview key goes on to the KeyDown logic. Backspace passes only when
        /// the combo box is editable; Down always passes; every other key returns false.
        /// </summary>
        public bool ComboBox_PreviewKeyDownProcessBase(Key key)
        {
            return (key == Key.Back) ? CbIsEditable : key == Key.Down;
        }

        /// <summary>
        /// Numbers-only version of the filter. It allows digits, keypad digits, the editing keys
        /// and the decimal and minus keys, but not letters or the other Oem keys.
        /// </summary>
        public static bool ComboBox_KeyDownForNumbersProcessBase(Key key)
        {
            return key.IsBetween(Key.D0, Key.D9) || key.IsBetween(Key.NumPad0, Key.NumPad9) || key.IsInArray(BackDownTabKeys) || key.IsInArray(NumericSpecialKeys);
        }

        /// <summary>
        /// Gives the same result as ComboBox_PreviewKeyDownProcessBase. It is kept as a separate
        /// entry point for the numeric controls.
        /// </summary>
        public bool ComboBox_PreviewKeyDownForNumbersProcessBase(Key key)
        {
            return (key == Key.Back) ? CbIsEditable : key == Key.Down;
        }
    }
}
