using CogUiFramework.CogUiBase.CogWindow;
using WelraBex.Controls.AccountControls;
using System.Windows;
using System.Windows.Controls;

namespace WelraBex.Modules.Tools
{
    /// <summary>
    /// Interaction logic for ModifyTransactionsWindow.xaml
    /// </summary>
    public partial class ModifyTransactionsWindow : CogBaseWindow
    {
        /// <summary>
        /// DataContext is set before InitializeComponent so bindings resolve on first load.
        /// </summary>
        public ModifyTransactionsWindow(ModifyTransactionsViewModel vm) : base(vm)
        {
            this.DataContext = vm;
            this.InitializeComponent();
        }

        /// <summary>
        /// USED ONLY BY THE XAML design tool
        /// </summary>
        public ModifyTransactionsWindow()
        {
            InitializeComponent();
        }
    }
}
