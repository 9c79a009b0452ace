using CogUiFramework.CogUiBase.CogWindow;

namespace WelraBex.Modules.GeneralLedger
{
    /// <summary>
    /// Dialog window for entry of FB (fringe benefit) spread creation instructions.
    /// </summary>
    public partial class FringeBenefitSpreadWindow : CogBaseWindow
    {
        /// <summary>
        /// View model constructor sets the DataContext
        /// </summary>
        public FringeBenefitSpreadWindow(FringeBenefitSpreadViewModel vm) : base(vm)
        {
            // The view model is set as DataContext before InitializeComponent so bindings in the
            // XAML resolve against it when the controls are built.
            DataContext = vm;
            this.InitializeComponent();
        }

        /// <summary>
        /// Undefined constructor for XAML generation in Visual Studio
        /// </summary>
        public FringeBenefitSpreadWindow()
        {
            // No DataContext is set here, so bindings have no source until one is assigned.
            this.InitializeComponent();
        }
    }
}
