/*
 * Shows the Apply License window, giving its ApplyLicenseViewModel to the base window and to
 * DataContext before the XAML loads.
 */
using CogUiFramework.CogUiBase.CogWindow;

namespace WelraBex.Modules.Tools
{
    /// <summary>
    /// Code-behind for the Apply License window.
    /// </summary>
    public partial class ApplyLicenseWindow : CogBaseWindow
    {
        public ApplyLicenseWindow(ApplyLicenseViewModel vm)
            : base(vm)
        {
            DataContext = vm;
            InitializeComponent();
        }

        /// <summary>
        /// Without a view model, DataContext stays unset.
        /// </summary>
        public ApplyLicenseWindow()
        {
            InitializeComponent();
        }
    }
}
