using WelraBex.Common;

namespace WelraBex.Modules.Equipment
{
    /// <summary>
    /// Interaction logic for ChangeEquipmentCodeWindow.xaml
    /// </summary>
    public partial class ChangeEquipmentCodeWindow
    {
        /// <summary>
        /// Uses the view model passed in as the data context before the XAML components are built.
        /// </summary>
        public ChangeEquipmentCodeWindow(ChangeEquipmentCodeViewModel vm)
        : base(vm)
        {
            DataContext = vm;
            // Initialize the designer – generated components
            InitializeComponent();
        }
        // Provide a parameter free constructor for the XAML designer
        public ChangeEquipmentCodeWindow()
        {
            // Initialize the designer – generated components
            InitializeComponent();
        }
    }
}
