using System;
using System.Windows;

namespace IntelliReports.Controls.Parameters
{
    /// <summary>
    /// Interaction logic for DateSingle.xaml
    /// </summary>
    public partial class DateSingle
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DateSingle"/> class.
        /// </summary>
        public DateSingle()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The parameter value property
        /// </summary>
        public static readonly DependencyProperty ParameterValueProperty =
             DependencyProperty.Register("ParameterValue", typeof(DateTime?), typeof(DateSingle), new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets the value of the parameter
        /// </summary>
        /// <value>
        /// The parameter value
        /// </value>
        public DateTime? ParameterValue
        {
            get { return (DateTime?)GetValue(ParameterValueProperty); }
            set { SetValue(ParameterValueProperty, value); }
        }


        /// <summary>
        /// Handles the Loaded event of the ReportParameterControlBase control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void ReportParameterControlBase_Loaded(object sender, RoutedEventArgs e)
        {
            // The required colour is applied once, on Loaded, so later changes to IsRequired or
            // RequiredTitleColor are not reflected.
            if (!this.IsRequired) return;

            titlecaption.Foreground = RequiredTitleColor;
        }
    }
}
