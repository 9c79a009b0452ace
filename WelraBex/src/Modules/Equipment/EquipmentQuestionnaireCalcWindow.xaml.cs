/*
 * Code-behind for a questionnaire calculation window: it binds a passed view model as the data
 * context, and its cancel button handler closes the window.
 */
using System.Windows;
using CogUiFramework.CogUiBase.CogWindow;

namespace WelraBex.Modules.Equipment
{
    public partial class EquipmentQuestionnaireCalcWindow : CogBaseWindow
    {
        public EquipmentQuestionnaireCalcWindow(EquipmentQuestionnaireCalcViewModel vm)
            : base(vm)
        {
            // Set before InitializeComponent so bindings built from the XAML find their source
            // right away.
            DataContext = vm;
            InitializeComponent();
        }

        /// <summary>
        /// Leaves DataContext unset.
        /// </summary>
        public EquipmentQuestionnaireCalcWindow()
        {
            InitializeComponent();
        }

        private void ButtonCancelClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
