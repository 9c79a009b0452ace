/*
 * Code-behind for a window that lists reports beside a zoomable preview image. Double-clicking an
 * item runs the view model's report command, the slider zooms the preview through the multitouch
 * behavior, and picking another report resets zoom before the view model loads its preview. Built
 * with the parameterless constructor, ReportViewModel stays null and both list actions do nothing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WelraBex.Modules.SharedView;

public partial class ReportCenterWindow
{
    protected ReportCenterViewModel ReportViewModel;

    public ReportCenterWindow(ReportCenterViewModel vm) : base(vm)
    {
        DataContext = vm;
        ReportViewModel = vm;
        InitializeComponent();
    }

    public ReportCenterWindow()
    {
        InitializeComponent();
    }

    protected void HandleDoubleClick(object sender, MouseButtonEventArgs e)
    {
        ReportViewModel?.RunReportCommand.Execute(null);
        e.Handled = true;
    }

    private void imageSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
        if (e.NewValue > e.OldValue)
        {
            // One zoom step runs per LargeChange crossed; for example, with LargeChange 0.5,
            // moving from 0.1 to 1.2 loops at 0.1, 0.6 and 1.1, giving three ZoomInStep calls, and
            // equal values run neither loop.
            for (var step = e.OldValue; step < e.NewValue; step += ImageSlider.LargeChange)
            {
                mtTouch.ZoomInStep();
            }
            return;
        }

        for (var step = e.OldValue; step > e.NewValue; step -= ImageSlider.LargeChange)
        {
            mtTouch.ZoomOutStep();
        }
    }

    private void listView_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // The slider goes back first: its change handler zooms out, and Reset must come after it.
        ImageSlider.Value = 0.1;
        mtTouch.Reset();
        // The view model loads the newly selected report's preview image.
        ReportViewModel?.ReportDetailSelectionChangedCommand.Execute(null);
    }
}
