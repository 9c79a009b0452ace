using System.Windows;

using CogUiFramework.CogUiBase.CogWindow;

namespace IntelliReports.Modules
{
    public partial class ReportDesignWindow : CogBaseWindow
    {
        /// <summary>
        /// Null when built with the parameterless constructor, in which case Loaded does nothing.
        /// </summary>
        private readonly ReportDesignViewModel? _viewModel;

        public ReportDesignWindow() : base()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Constructs a new instance of <see cref="ReportDesignWindow"/> class.
        /// </summary>
        /// <param name="vm">View model for the current window.</param>
        public ReportDesignWindow(ReportDesignViewModel vm) : base(vm)
        {
            // The data context is set before InitializeComponent so bindings resolve against the
            // view model when the markup is built.
            DataContext = _viewModel = vm;
            InitializeComponent();
        }

        /// <summary>
        /// Async void is required by the event signature; Loaded catches its own exceptions.
        /// </summary>
        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (_viewModel != null)
                await _viewModel.Loaded();
        }
    }
}
