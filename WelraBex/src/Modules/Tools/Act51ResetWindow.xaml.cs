/*
 * Shows the Act51 Reset window, giving its view model to the base window and to DataContext before
 * the XAML loads.
 */
using CogUiFramework.CogUiBase.CogWindow;
using System.Windows.Controls;

namespace WelraBex.Modules.Tools
{
    /// <summary>
    /// Code-behind for the Act51 Reset window.
    /// </summary>
    public partial class Act51ResetWindow : CogBaseWindow
    {
        public Act51ResetWindow(Act51ResetViewModel vm)
            : base(vm)
        {
            DataContext = vm;
            InitializeComponent();
        }

        /// <summary>
        /// Leaves DataContext unset, and no view model reaches the base window.
        /// </summary>
        public Act51ResetWindow()
        {
            InitializeComponent();
        }
    }
}
