/*
 * Holds the two ends of a text or numeric range parameter as string dependency properties, plus
 * three flags that describe how the values are meant to be read: integer, number or currency. All
 * five properties are plain storage; the class never parses the strings or compares StartValue
 * with EndValue, so any formatting or range rule rests with whatever binds these properties.
 */
using WelraBex.Modules.Tools;
using System.Windows;

namespace WelraBex.Controls.ExportExcelParameters
{
    /// <summary>
    /// Interaction logic for StringRange.xaml
    /// </summary>
    public partial class StringRange
    {
        public string StartValue
        {
            get => (string)GetValue(StartValueProperty);
            set => SetValue(StartValueProperty, value);
        }

        /// <summary>
        /// Both ends default to string.Empty rather than null, so a control left untouched reports
        /// empty text.
        /// </summary>
        public static readonly DependencyProperty StartValueProperty =
            DependencyProperty.Register(
                "StartValue",
                typeof(string),
                typeof(StringRange),
                new PropertyMetadata(string.Empty)
                );

        public string EndValue
        {
            get => (string)GetValue(EndValueProperty);
            set => SetValue(EndValueProperty, value);
        }

        public static readonly DependencyProperty EndValueProperty =
            DependencyProperty.Register(
                "EndValue",
                typeof(string),
                typeof(StringRange),
                new PropertyMetadata(string.Empty)
                );

        /// <summary>
        /// IsInteger, IsNumber and IsCurrency each default to false and are independent; nothing
        /// here stops more than one of them being true at once.
        /// </summary>
        public bool IsInteger
        {
            get => (bool)GetValue(IsIntegerProperty);
            set => SetValue(IsIntegerProperty, value);
        }

        public static readonly DependencyProperty IsIntegerProperty =
            DependencyProperty.Register(
                "IsInteger",
                typeof(bool),
                typeof(StringRange),
                new PropertyMetadata(false)
                );

        public bool IsNumber
        {
            get => (bool)GetValue(IsNumberProperty);
            set => SetValue(IsNumberProperty, value);
        }

        public static readonly DependencyProperty IsNumberProperty =
            DependencyProperty.Register(
                "IsNumber",
                typeof(bool),
                typeof(StringRange),
                new PropertyMetadata(false)
                );

        /// <summary>
        /// Like the other flags, it has no change callback, so changing it at run time runs no code
        /// in this class.
        /// </summary>
        public bool IsCurrency
        {
            get => (bool)GetValue(IsCurrencyProperty);
            set => SetValue(IsCurrencyProperty, value);
        }

        public static readonly DependencyProperty IsCurrencyProperty =
            DependencyProperty.Register(
                "IsCurrency",
                typeof(bool),
                typeof(StringRange),
                new PropertyMetadata(false)
                );

        public StringRange()
        {
            InitializeComponent();
        }
    }
}
