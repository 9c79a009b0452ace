/*
 * Edits a single nullable date report parameter through ParameterValue. That property has no
 * change callback, so the value moves only through what binds to it.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace DravelorReportViewer.Views.ParameterControls
{
    /// <summary>
    /// Interaction logic for DateSingle.xaml
    /// </summary>
    public partial class DateSingle : ReportParameterControlBase
    {
        public static readonly DependencyProperty ParameterValueProperty = DependencyProperty.Register("ParameterValue", typeof(DateTime?), typeof(DateSingle),new PropertyMetadata(null));

        /// <summary>
        /// The actual Parameter Value
        /// </summary>
        public DateTime? ParameterValue
        {
             get => (DateTime?)GetValue(ParameterValueProperty);
             set => SetValue(ParameterValueProperty,value);
        }

        public DateSingle()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Strips one trailing required marker from the title and paints the caption with
        /// RequiredTitleColor. Titles without the marker are left unchanged.
        /// </summary>
        private void ReportParameterControlBase_Loaded(object sender, RoutedEventArgs e)
        {
            if(!ParameterTitle.EndsWith(RequiredParameterIdentifier)) return;
            //detected required parameter
            ParameterTitle = ParameterTitle.Substring(0, ParameterTitle.Length - 1);
            titlecaption.Foreground = RequiredTitleColor;
        }
        
    }
}
