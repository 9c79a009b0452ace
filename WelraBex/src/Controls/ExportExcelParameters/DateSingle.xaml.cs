/*
 * Exposes one nullable date for a single-date parameter as a dependency property, so XAML can bind
 * it both ways.
 */
using WelraBex.Modules.Tools;
using System;
using System.Windows;

namespace WelraBex.Controls.ExportExcelParameters
{
    public partial class DateSingle
    {
        public DateTime? ParameterValue
        {
            get => (DateTime?)GetValue(ParameterValueProperty);
            set => SetValue(ParameterValueProperty, value);
        }

        /// <summary>
        /// The default is null, so an untouched control reports no date rather than a default
        /// DateTime.
        /// </summary>
        public static readonly DependencyProperty ParameterValueProperty =
            DependencyProperty.Register(
                "ParameterValue",
                typeof(DateTime?),
                typeof(DateSingle),
                new PropertyMetadata(null)
                );

        public DateSingle()
        {
            InitializeComponent();
        }
    }
}
