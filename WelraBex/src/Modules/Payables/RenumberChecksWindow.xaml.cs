using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using CogUiFramework.CogUiBase;
using CogUiFramework.CogUiBase.CogWindow;


using WelraBex.Common;

using Syncfusion.UI.Xaml.Grid;

namespace WelraBex.Modules.Payables
{
    /// <summary>
    /// Interaction logic for RenumberChecksWindow.xaml
    /// </summary>
    public partial class RenumberChecksWindow : CogBaseWindow
    {
        /// <summary>
        /// Constructor taking in this window's WPF ViewModel as a parameter
        /// </summary>
        /// <param name="vm">The WPF ViewModel for this window</param>
        public RenumberChecksWindow(RenumberChecksViewModel vm) : base(vm)
        {
            // Set before InitializeComponent so bindings in the XAML resolve against the view
            // model at once.
            DataContext = vm;
            InitializeComponent();
        }

        /// <summary>
        /// Fallback constructor - used when this Window gets serialized by DatasetViewer.
        /// (DatasetViewer uses a dummy ViewModel as base class instead.).
        /// </summary>
        public RenumberChecksWindow()
        {
            // No DataContext is set here, so bindings stay unresolved until one is assigned.
            InitializeComponent();
        }

        /// <summary>
        /// Dispose remaining references to DataGrid event handlers to allow GC of this Window
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            // Disposing the grid releases its event handlers so the window can be collected after
            // closing.
            ChecksDataGrid.Dispose();

            base.OnClosed(e);
        }
    }
}
