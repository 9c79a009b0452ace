/*
 * Edits a date-range report parameter by keeping two nullable dates in sync with the start and end
 * text of a bound CrystalRangeParameterItem. Setting StartValue or EndValue writes that date as
 * short-date text into the Range item. Assigning a new Range parses the item's existing text back
 * into the two dates, and each of those assignments re-enters the value callbacks, which rewrite
 * the text in short-date form. The value callbacks do nothing while Range is null, so dates set
 * before an item arrives are not pushed into any item.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DravelorReportViewer.ViewModel;

// ReSharper disable InconsistentNaming

namespace DravelorReportViewer.Views.ParameterControls
{
    /// <summary>
    /// Interaction logic for DateRange.xaml
    /// </summary>
    public partial class DateRange : ReportParameterControlBase
    {
        public static readonly DependencyProperty StartValueProperty = DependencyProperty.Register("StartValue", typeof(DateTime?), typeof(DateRange), new PropertyMetadata(StartValuePropertyChangedCallback));
        
        /// <summary>
        /// Single value that represents the Beginning of the parameter'd Date Range
        /// </summary>
        public DateTime? StartValue
        {
             get => (DateTime?)GetValue(StartValueProperty);
             set => SetValue(StartValueProperty,value);
        }

        /// <summary>
        /// Runs on every change of StartValue and keeps only the date part, so any time of day is
        /// dropped from the stored text.
        /// </summary>
        private static void StartValuePropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if(((DateRange)sender).Range == null) return;
            // A cleared picker gives null, which is written as an empty string.
            var value = e.NewValue as DateTime?;
            ((DateRange)sender).Range.StartText = value.HasValue ? value.Value.Date.ToShortDateString() : string.Empty;
        }

        public static readonly DependencyProperty EndValueProperty = DependencyProperty.Register("EndValue", typeof(DateTime?), typeof(DateRange), new PropertyMetadata(EndValuePropertyChangedCallback));
        public DateTime? EndValue
        {
            get => (DateTime?)GetValue(EndValueProperty);
            set => SetValue(EndValueProperty,value);
        }

        /// <summary>
        /// Does for the end of the range what the start callback does, writing EndText in the
        /// current culture's short-date form.
        /// </summary>
        private static void EndValuePropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if(((DateRange)sender).Range == null) return;
            var value = e.NewValue as DateTime?;
            ((DateRange)sender).Range.EndText = value.HasValue ? value.Value.Date.ToShortDateString() : string.Empty;
        }

        /// <summary>
        /// Exposes a CrystalParameterItem to the Range Property 
        /// </summary>
        public static readonly DependencyProperty RangeProperty = DependencyProperty.Register("Range", typeof(CrystalRangeParameterItem), typeof(DateRange),new PropertyMetadata( RangePropertyChangedCallback));

        public CrystalRangeParameterItem Range
        {
            get => (CrystalRangeParameterItem)GetValue(RangeProperty);
            set => SetValue(RangeProperty, value);
        }

        /// <summary>
        /// Parses the new item's text into EndValue first, then StartValue. Each assignment fires
        /// the matching value callback, which replaces the item's text with its short-date form.
        /// Empty text leaves the current date as it was instead of clearing it, and text that
        /// DateTime.Parse cannot read raises an exception here.
        /// </summary>
        private static void RangePropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if(((DateRange)sender).Range == null) return;
            if(e.NewValue.Equals(e.OldValue)) return;  //No change
            
            string endtext = !string.IsNullOrEmpty(((DateRange)sender).Range.EndText) ? ((DateRange)sender).Range.EndText : string.Empty;
            
            if(!string.IsNullOrEmpty(endtext))
                ((DateRange)sender).EndValue = DateTime.Parse(endtext);

            var starttext = !string.IsNullOrEmpty(((DateRange)sender).Range.StartText)
                ? ((DateRange)sender).Range.StartText
                : string.Empty;
            
            if(!string.IsNullOrEmpty(starttext))
                ((DateRange)sender).StartValue = DateTime.Parse(starttext);
        }
        public DateRange()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Handles a title ending in the required marker: one trailing marker is cut off, so
        /// "Region!" becomes "Region", and the caption is recolored with RequiredTitleColor.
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
