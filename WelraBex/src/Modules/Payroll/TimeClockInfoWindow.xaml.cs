/*
 * Code-behind for a time clock window. The view-model constructor binds the view model as
 * DataContext and keeps it, so that on load the selected employee is cleared and the date range
 * covers the last seven days. The print button opens the grid's print preview, and closing the
 * window disposes the grid.
 */
using System.Windows;
using WelraBex.Common;

namespace WelraBex.Modules.Payroll
{
    /// <summary>
    /// Interaction logic for TimeClockInfoWindow.xaml
    /// </summary>
    public partial class TimeClockInfoWindow
    {
        protected readonly TimeClockInfoViewModel TimeClockViewModel;

        public TimeClockInfoWindow(TimeClockInfoViewModel vm) : base(vm)
        {
            DataContext = vm;
            TimeClockViewModel = vm;
            InitializeComponent();
        }

        public TimeClockInfoWindow()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // The parameterless constructor leaves TimeClockViewModel null, so in that case the
            // load handler changes nothing.
            if (TimeClockViewModel == null)
            {
                return;
            }
            TimeClockViewModel.SelectedEmployee = null;

            TimeClockViewModel.EndDate = DateTime.Now;
            // Both dates come from separate DateTime.Now reads, giving a seven-day span that ends
            // at load time.
            TimeClockViewModel.StartDate = DateTime.Now.AddDays(-7);
        }

        private void btnprint_Click(object sender, RoutedEventArgs e)
        {
            dgtimeactivity.ShowPrintPreview();
        }

        protected override void OnClosed(EventArgs e)
        {
            dgtimeactivity.Dispose();
            base.OnClosed(e);
        }
    }
}
