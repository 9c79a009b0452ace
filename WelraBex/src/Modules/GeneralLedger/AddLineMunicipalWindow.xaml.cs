/*
 * Dialog code-behind that keeps its view model and, when the drop-down selection or the date
 * changes while a budget line is selected, has the view model add adjustments. The OK button
 * accepts the dialog; Cancel first releases the view model's property notification, then rejects
 * it.
 */
using CogUiFramework.CogUiBase.CogWindow;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Syncfusion.UI.Xaml.Grid;
using System.Windows;
using System.Windows.Controls;
using Syncfusion.Windows.Shared;
using Syncfusion.UI.Xaml.Grid.Converter;
using Syncfusion.Windows.Tools.Controls;

namespace WelraBex.Modules.GeneralLedger
{
    /// <summary>
    /// Interaction logic for AddLineMunicipalWindow.xaml
    /// </summary>
    public partial class AddLineMunicipalWindow : CogBaseWindow
    {
        /// <summary>
        /// Stays null when the parameterless constructor is used, so every handler reaches it with
        /// null-conditional access.
        /// </summary>
        public AddLineMunicipalViewModel Aldvm { get; set; }
        public AddLineMunicipalWindow(AddLineMunicipalViewModel vm) : base(vm)
        {
            this.DataContext = vm;
            Aldvm = vm;
            InitializeComponent();

        }

        public AddLineMunicipalWindow()
        {
            InitializeComponent();

        }

        private void Button_ClickCancel(object sender, System.Windows.RoutedEventArgs e)
        {
            Aldvm?.ReleasePropertyNotify();
            // Setting DialogResult closes a window opened with ShowDialog and returns this value
            // to the caller.
            DialogResult = false;
        }

        private void SfMultiColumnDropDownControl_SelectionChanged(object sender, Syncfusion.UI.Xaml.Grid.SelectionChangedEventArgs e)
        {
            // Returns early when there is no view model or no selected budget line.
            if (Aldvm?.SelectedBudgetLine == null)
            {
                return;
            }

            Aldvm.AddAdjustments();
        }

        private void ButtonAdv_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void DateTimeEdit_SelectionChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            if (Aldvm?.SelectedBudgetLine == null)
            {
                return;
            }

            Aldvm.AddAdjustments();
        }
    }
}
