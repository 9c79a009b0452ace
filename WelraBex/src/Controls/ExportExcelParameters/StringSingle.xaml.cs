/*
 * Holds a single text or numeric parameter value as a string dependency property, with integer,
 * number and currency flags that describe how the text is meant to be read. The class only stores
 * these values; it neither parses ParameterValue nor enforces the flags, and it carries the same
 * flag set as StringRange with one value instead of two.
 */
using WelraBex.Modules.Tools;
using System.Windows;
using System.Windows.Controls;

namespace WelraBex.Controls.ExportExcelParameters
{
    /// <summary>
    /// Interaction logic for StringSingle.xaml
    /// </summary>
    public partial class StringSingle
    {
        public string ParameterValue
        {
            get => (string)GetValue(ParameterValueProperty);
            set => SetValue(ParameterValueProperty, value);
        }

        /// <summary>
        /// Defaults to string.Empty, so an unused control reports empty text, not null, unless null
        /// is set explicitly.
        /// </summary>
        public static readonly DependencyProperty ParameterValueProperty =
            DependencyProperty.Register(
                "ParameterValue",
                typeof(string),
                typeof(StringSingle),
                new PropertyMetadata(string.Empty)
                );

        /// <summary>
        /// The three flags default to false and are independent; none of them has a change
        /// callback.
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
                typeof(StringSingle),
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
                typeof(StringSingle),
                new PropertyMetadata(false)
                );

        public bool IsCurrency
        {
            get => (bool)GetValue(IsCurrencyProperty);
            set => SetValue(IsCurrencyProperty, value);
        }

        public static readonly DependencyProperty IsCurrencyProperty =
            DependencyProperty.Register(
                "IsCurrency",
                typeof(bool),
                typeof(StringSingle),
                new PropertyMetadata(false)
                );

        public StringSingle()
        {
            InitializeComponent();
        }
    }
}
