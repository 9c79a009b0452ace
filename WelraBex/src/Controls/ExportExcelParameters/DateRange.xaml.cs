/*
 * Holds the two ends of a date range parameter as nullable DateTime dependency properties, so XAML
 * bindings can read and write them; both start as null, meaning no date has been chosen yet.
 */
using WelraBex.Modules.Tools;
using System;
using System.Windows;

namespace WelraBex.Controls.ExportExcelParameters
{
    /// <summary>
    /// Interaction logic for DateRange.xaml
    /// </summary>
    public partial class DateRange
    {
        public DateTime? StartValue
        {
            get => (DateTime?)GetValue(StartValueProperty);
            set => SetValue(StartValueProperty, value);
        }
        /// <summary>
        /// Registered with a null default and no change callback; nothing here checks that
        /// StartValue falls before EndValue, so either end may be missing or the two may be out of
        /// order.
        /// </summary>
        public static readonly DependencyProperty StartValueProperty =
            DependencyProperty.Register(
                "StartValue",
                typeof(DateTime?),
                typeof(DateRange),
                new PropertyMetadata(null)
                );

        public DateTime? EndValue
        {
            get => (DateTime?)GetValue(EndValueProperty);
            set => SetValue(EndValueProperty, value);
        }
        public static readonly DependencyProperty EndValueProperty =
          DependencyProperty.Register(
              "EndValue",
              typeof(DateTime?),
              typeof(DateRange),
              new PropertyMetadata(null)
              );

        public DateRange()
        {
            InitializeComponent();
        }
    }
}
