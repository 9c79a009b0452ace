/*
 * Window code-behind that loads its XAML, optionally using a supplied view model as its data
 * context.
 */
using System.Windows;
using CogUiFramework.CogUiBase.CogWindow;

namespace WelraBex.Modules.HumanResources
{
    public partial class MetLifeFileWindow : CogBaseWindow
    {
        public MetLifeFileWindow(MetLifeFileViewModel vm) : base(vm)
        {
            // Assigned before InitializeComponent so bindings resolve against the view model while
            // the XAML loads.
            DataContext = vm;
            InitializeComponent();
        }

        public MetLifeFileWindow()
        {
            InitializeComponent();
        }
    }
}
