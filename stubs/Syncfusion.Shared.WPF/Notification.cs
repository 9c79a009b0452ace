// Stand-ins for Syncfusion.Windows.Controls.Notification.SfBusyIndicator and
// Syncfusion.UI.Xaml.ProgressBar.SfLinearProgressBar: a busy overlay showing its Header while
// IsBusy, and a plain ProgressBar.
using System.Windows;
using System.Windows.Controls;

namespace Syncfusion.Windows.Controls.Notification
{
    /// <summary>
    /// A plain indeterminate ProgressBar under the header stands for the busy animation here;
    /// Syncfusion's indicator draws an animation chosen by its AnimationType.
    /// </summary>
    public class SfBusyIndicator : ContentControl
    {
        private readonly ProgressBar _bar = new() { IsIndeterminate = true, Height = 6, MinWidth = 120, Margin = new Thickness(0, 4, 0, 0) };
        private readonly ContentPresenter _header = new() { HorizontalAlignment = HorizontalAlignment.Center };

        public SfBusyIndicator()
        {
            var panel = new StackPanel { VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center };
            panel.Children.Add(_header);
            panel.Children.Add(_bar);
            Content = panel;
            ApplyBusy();
        }

        public static readonly DependencyProperty IsBusyProperty =
            DependencyProperty.Register(nameof(IsBusy), typeof(bool), typeof(SfBusyIndicator), new PropertyMetadata(false, (d, _) => ((SfBusyIndicator)d).ApplyBusy()));
        public bool IsBusy
        {
            get => (bool)GetValue(IsBusyProperty);
            set => SetValue(IsBusyProperty, value);
        }

        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register(nameof(Header), typeof(object), typeof(SfBusyIndicator), new PropertyMetadata(null, (d, e) => ((SfBusyIndicator)d)._header.Content = e.NewValue));
        public object Header
        {
            get => GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        private void ApplyBusy() => _bar.Visibility = IsBusy ? Visibility.Visible : Visibility.Hidden;
    }
}

namespace Syncfusion.UI.Xaml.ProgressBar
{
    public class SfLinearProgressBar : System.Windows.Controls.ProgressBar
    {
        public static readonly DependencyProperty ProgressProperty =
            DependencyProperty.Register(nameof(Progress), typeof(double), typeof(SfLinearProgressBar), new PropertyMetadata(0d, (d, e) => ((SfLinearProgressBar)d).Value = (double)e.NewValue));
        public double Progress
        {
            get => (double)GetValue(ProgressProperty);
            set => SetValue(ProgressProperty, value);
        }
    }
}
