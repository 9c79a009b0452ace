using System;
using System.Windows;
using IntelliReports.Model;

namespace IntelliReports.Controls.Parameters
{
    /// <summary>
    /// Interaction logic for DateRange.xaml
    /// </summary>
    public partial class DateRange
    {
        public DateRange()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The start value dependency property
        /// </summary>
        public static readonly DependencyProperty StartValueProperty =
             DependencyProperty.Register("StartValue", typeof(DateTime?), typeof(DateRange), new PropertyMetadata(StartValuePropertyChangedCallback));


        /// <summary>
        /// Gets or sets the start value
        /// </summary>
        /// <value>
        /// The combined result value
        /// </value>
        public DateTime? StartValue
        {
            get { return (DateTime?)GetValue(StartValueProperty); }
            set { SetValue(StartValueProperty, value); }
        }


        /// <summary>
        /// The end value dependency property
        /// </summary>
        public static readonly DependencyProperty EndValueProperty =
            DependencyProperty.Register("EndValue", typeof(DateTime?), typeof(DateRange), new PropertyMetadata(EndValuePropertyChangedCallback));


        /// <summary>
        /// Gets or sets the end value
        /// </summary>
        /// <value>
        /// The combined result value
        /// </value>
        public DateTime? EndValue
        {
            get { return (DateTime?)GetValue(EndValueProperty); }
            set { SetValue(EndValueProperty, value); }
        }


        /// <summary>
        /// Gets or sets the range dependency property
        /// </summary>
        public static readonly DependencyProperty RangeProperty =
            DependencyProperty.Register("Range", typeof(RangeParameterItem), typeof(DateRange), new PropertyMetadata(RangePropertyChangedCallback));


        /// <summary>
        /// Gets or sets the range
        /// </summary>
        /// <value>
        /// The range.
        /// </value>
        public RangeParameterItem Range
        {
            get { return (RangeParameterItem)GetValue(RangeProperty); }
            set { SetValue(RangeProperty, value); }
        }

        /// <summary>
        /// Start value callback
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void StartValuePropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var control = sender as DateRange;
            // Nothing is mirrored until Range is assigned, so any dates chosen before that are
            // never written into it.
            if (control?.Range == null) return;

            // A cleared date is written as empty text, not as the short date of DateTime.MinValue.
            control.Range.StartText = (e.NewValue as DateTime?)?.Date.ToShortDateString() ?? string.Empty;
        }

        /// <summary>
        /// End value callback
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void EndValuePropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var control = sender as DateRange;
            if (control?.Range == null) return;

            // As in the start callback, a null end date is written as empty text.
            control.Range.EndText = (e.NewValue as DateTime?)?.Date.ToShortDateString() ?? string.Empty;
        }

        /// <summary>
        /// Range callback
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void RangePropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var control = sender as DateRange;
            if (control?.Range == null) return;

            // Returns early when the new Range equals the old one, so existing text is not pushed
            // back into the pickers a second time.
            if (e.NewValue.Equals(e.OldValue)) return;
            // Only non-empty text is parsed, so an empty StartText or EndText leaves the matching
            // picker unchanged. DateTime.Parse uses the current culture, the same one
            // ToShortDateString used to write the text.
            var end = !string.IsNullOrEmpty(control.Range.EndText) ? control.Range.EndText : string.Empty;
            if (!string.IsNullOrEmpty(end))
            {
                // Setting EndValue here fires EndValuePropertyChangedCallback, which writes the
                // parsed date back into Range.EndText as a normalised short date.
                control.EndValue = DateTime.Parse(end);
            }

            var start = !string.IsNullOrEmpty(control.Range.StartText) ? control.Range.StartText : string.Empty;
            if (!string.IsNullOrEmpty(start))
            {
                control.StartValue = DateTime.Parse(start);
            }

        }


        /// <summary>
        /// Handles the Loaded event of the ReportParameterControlBase control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void ReportParameterControlBase_Loaded(object sender, RoutedEventArgs e)
        {
            // The title keeps its default colour unless the parameter is required. Because this
            // runs only on Loaded, changing IsRequired afterwards does not recolour the title.
            if (!this.IsRequired) return;

            titlecaption.Foreground = RequiredTitleColor;
        }
    }
}
